// Stand-in of the Android platform: the transport control flags of android.media.RemoteControlClient (FLAG_KEY_MEDIA_*).
using System;

namespace Android.Media {

	[Flags]
	public enum RemoteControlFlags {
		Previous = 1,
		Play = 4,
		PlayPause = 8,
		Pause = 16,
		Stop = 32,
		Next = 128
	}
}
