// Stand-in of the Android platform: declares a content provider and its authorities in the app's manifest.
using System;

namespace Android.Content {

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ContentProviderAttribute : Attribute {

		public ContentProviderAttribute (string[] authorities)
		{
			Authorities = authorities;
		}

		public string[] Authorities { get; private set; }
		public bool Exported { get; set; }
		public string Process { get; set; }
	}
}
