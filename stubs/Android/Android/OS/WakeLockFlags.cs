// Stand-in of the Android platform: the PowerManager wake lock levels (real values).
using System;

namespace Android.OS {

	[Flags]
	public enum WakeLockFlags {
		Partial = 1
	}
}
