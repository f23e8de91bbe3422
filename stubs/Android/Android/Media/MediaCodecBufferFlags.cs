// Stand-in of the Android platform: the buffer flags of android.media.MediaCodec (BUFFER_FLAG_*).
using System;

namespace Android.Media {

	[Flags]
	public enum MediaCodecBufferFlags {
		EndOfStream = 4
	}
}
