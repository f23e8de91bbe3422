// Stand-in of the Android platform: the Intent.FLAG_ACTIVITY_* flags (real values).
using System;

namespace Android.Content {

	[Flags]
	public enum ActivityFlags {
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		ClearWhenTaskReset = 0x00080000
	}
}
