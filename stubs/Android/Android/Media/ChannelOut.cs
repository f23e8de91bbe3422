// Stand-in of the Android platform: the output channel masks of android.media.AudioFormat (CHANNEL_OUT_*).
using System;

namespace Android.Media {

	[Flags]
	public enum ChannelOut {
		Stereo = 12
	}
}
