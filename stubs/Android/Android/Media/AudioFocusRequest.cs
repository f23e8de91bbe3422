// Stand-in of the Android platform: the answers to an audio focus request (AUDIOFOCUS_REQUEST_*).
namespace Android.Media {

	public enum AudioFocusRequest {
		Failed = 0,
		Granted = 1
	}
}
