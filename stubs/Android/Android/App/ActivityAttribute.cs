// Stand-in of the Android platform: declares an activity in the app's manifest.
using System;
using Android.Content.PM;
using Android.Views;

namespace Android.App {

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ActivityAttribute : Attribute {

		public ConfigChanges ConfigurationChanges { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Name { get; set; }
		public bool NoHistory { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public string Theme { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
	}
}
