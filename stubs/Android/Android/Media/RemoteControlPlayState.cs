// Stand-in of the Android platform: the playback states of android.media.RemoteControlClient (PLAYSTATE_*).
namespace Android.Media {

	public enum RemoteControlPlayState {
		Stopped = 1,
		Paused = 2,
		Playing = 3,
		Buffering = 8
	}
}
