// Stand-in of the Android platform: the buffer modes of android.media.AudioTrack (MODE_*).
namespace Android.Media {

	public enum AudioTrackMode {
		Static = 0,
		Stream = 1
	}
}
