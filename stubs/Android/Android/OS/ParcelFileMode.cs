// Stand-in of the Android platform: the ParcelFileDescriptor.MODE_* flags (real values).
using System;

namespace Android.OS {

	[Flags]
	public enum ParcelFileMode {
		ReadOnly = 0x10000000
	}
}
