// Stand-in of the Android platform: the PendingIntent.FLAG_* flags (real values).
using System;

namespace Android.App {

	[Flags]
	public enum PendingIntentFlags {
		UpdateCurrent = 0x08000000
	}
}
