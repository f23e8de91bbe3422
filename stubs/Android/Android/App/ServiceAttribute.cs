// Stand-in of the Android platform: declares a service in the app's manifest.
using System;

namespace Android.App {

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ServiceAttribute : Attribute {

		public bool Exported { get; set; }
		public string Permission { get; set; }
		public string Process { get; set; }
	}
}
