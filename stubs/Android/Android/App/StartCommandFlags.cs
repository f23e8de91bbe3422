// Stand-in of the Android platform: the Service.START_FLAG_* flags (real values).
using System;

namespace Android.App {

	[Flags]
	public enum StartCommandFlags {
		Redelivery = 1
	}
}
