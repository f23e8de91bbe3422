// Stand-in of the Android platform: one MPEG audio frame (header, optional CRC, then its data) as the
// MP3 decoder of the NLayer package reads it, for MediaCodec and MediaPlayer.
using NLayer;

namespace Android.Media {

	sealed class MpegAudioFrame : IMpegFrame {

		static readonly int [,] bit_rates = {
			{ 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 },	// V1 layer I
			{ 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },	// V1 layer II
			{ 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },	// V1 layer III
			{ 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },	// V2 layer I
			{ 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 }	// V2 layers II and III
		};
		static readonly int [] sample_rates = { 44100, 48000, 32000 };

		readonly byte [] data;
		readonly int offset;
		readonly int length;
		int bit;

		MpegAudioFrame (byte [] data, int offset, int length)
		{
			this.data = data;
			this.offset = offset;
			this.length = length;
			Reset ();
		}

		// The frame at data [offset], or null where no valid header starts there or the frame is cut off.
		public static MpegAudioFrame Parse (byte [] data, int offset, int count)
		{
			int length = LengthAt (data, offset, count);
			return length > 0 && length <= count ? new MpegAudioFrame (data, offset, count) : null;
		}

		// The length of the frame whose header is at data [offset], or -1 where no valid header starts there.
		public static int LengthAt (byte [] data, int offset, int count)
		{
			if (count < 4 || data [offset] != 0xFF || (data [offset + 1] & 0xE0) != 0xE0)
				return -1;
			var frame = new MpegAudioFrame (data, offset, count);
			if (frame.Version == MpegVersion.Unknown || frame.Layer == MpegLayer.Unknown || frame.BitRateIndex == 0 || frame.BitRateIndex == 15 || frame.SampleRateIndex == 3)
				return -1;
			return frame.FrameLength;
		}

		int Header (int i)
		{
			return data [offset + i];
		}

		public MpegVersion Version {
			get {
				switch ((Header (1) >> 3) & 3) {
				case 3: return MpegVersion.Version1;
				case 2: return MpegVersion.Version2;
				case 0: return MpegVersion.Version25;
				default: return MpegVersion.Unknown;
				}
			}
		}

		public MpegLayer Layer {
			get {
				switch ((Header (1) >> 1) & 3) {
				case 3: return MpegLayer.LayerI;
				case 2: return MpegLayer.LayerII;
				case 1: return MpegLayer.LayerIII;
				default: return MpegLayer.Unknown;
				}
			}
		}

		public bool HasCrc {
			get { return (Header (1) & 1) == 0; }
		}

		public int BitRateIndex {
			get { return Header (2) >> 4; }
		}

		public int SampleRateIndex {
			get { return (Header (2) >> 2) & 3; }
		}

		int Padding {
			get { return (Header (2) >> 1) & 1; }
		}

		public MpegChannelMode ChannelMode {
			get { return (MpegChannelMode) (Header (3) >> 6); }
		}

		public int ChannelModeExtension {
			get { return (Header (3) >> 4) & 3; }
		}

		public bool IsCopyrighted {
			get { return (Header (3) & 8) != 0; }
		}

		public bool IsCorrupted {
			get { return false; }
		}

		public int SampleRate {
			get {
				int rate = sample_rates [SampleRateIndex];
				return Version == MpegVersion.Version1 ? rate : Version == MpegVersion.Version2 ? rate / 2 : rate / 4;
			}
		}

		public int BitRate {
			get {
				int table = Version == MpegVersion.Version1 ? (int) Layer - 1 : Layer == MpegLayer.LayerI ? 3 : 4;
				return bit_rates [table, BitRateIndex] * 1000;
			}
		}

		public int SampleCount {
			get {
				if (Layer == MpegLayer.LayerI)
					return 384;
				return Layer == MpegLayer.LayerIII && Version != MpegVersion.Version1 ? 576 : 1152;
			}
		}

		public int FrameLength {
			get {
				if (Layer == MpegLayer.LayerI)
					return (12 * BitRate / SampleRate + Padding) * 4;
				return SampleCount / 8 * BitRate / SampleRate + Padding;
			}
		}

		public void Reset ()
		{
			bit = (HasCrc ? 6 : 4) * 8;
		}

		// The next bits after the header and CRC, or -1 past the frame's end.
		public int ReadBits (int bitCount)
		{
			if (bit + bitCount > FrameLength * 8)
				return -1;
			int value = 0;
			for (int i = 0; i < bitCount; i++, bit++)
				value = (value << 1) | ((data [offset + bit / 8] >> (7 - bit % 8)) & 1);
			return value;
		}
	}
}
