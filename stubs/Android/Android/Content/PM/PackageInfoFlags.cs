// Stand-in of the Android platform: the PackageManager.GET_* flags (real values).
using System;

namespace Android.Content.PM {

	[Flags]
	public enum PackageInfoFlags {
		MetaData = 128
	}
}
