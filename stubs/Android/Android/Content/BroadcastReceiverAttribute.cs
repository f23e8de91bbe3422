// Stand-in of the Android platform: declares a broadcast receiver in the app's manifest.
using System;

namespace Android.Content {

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class BroadcastReceiverAttribute : Attribute {

		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Label { get; set; }
		public string Name { get; set; }
	}
}
