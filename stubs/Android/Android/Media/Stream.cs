// Stand-in of the Android platform: the audio stream types of android.media.AudioManager (STREAM_*).
namespace Android.Media {

	public enum Stream {
		Music = 3
	}
}
