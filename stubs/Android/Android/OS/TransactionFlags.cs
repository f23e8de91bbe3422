// Stand-in of the Android platform: the IBinder.FLAG_* transaction flags (real values).
using System;

namespace Android.OS {

	[Flags]
	public enum TransactionFlags {
		None = 0
	}
}
