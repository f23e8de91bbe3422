// Stand-in of the Android platform: a meta-data entry of the app's manifest.
using System;

namespace Android.App {

	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
	public sealed class MetaDataAttribute : Attribute {

		public MetaDataAttribute (string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public string Resource { get; set; }
		public string Value { get; set; }
	}
}
