// Stand-in of the Android platform: the flags of MediaCodec.configure (CONFIGURE_FLAG_*).
using System;

namespace Android.Media {

	[Flags]
	public enum MediaCodecConfigFlags {
		None = 0
	}
}
