// Stand-in of the Android platform: the flags of AudioManager.setStreamVolume (FLAG_*).
using System;

namespace Android.Media {

	[Flags]
	public enum VolumeNotificationFlags {
		ShowUi = 1
	}
}
