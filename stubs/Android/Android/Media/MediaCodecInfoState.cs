// Stand-in of the Android platform: the special answers of MediaCodec.dequeueOutputBuffer (INFO_*).
namespace Android.Media {

	public enum MediaCodecInfoState {
		TryAgainLater = -1,
		OutputFormatChanged = -2,
		OutputBuffersChanged = -3
	}
}
