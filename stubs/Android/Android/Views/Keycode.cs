// Stand-in of the Android platform: android.view.KeyEvent KEYCODE_* constants.
namespace Android.Views {

	public enum Keycode {
		Back = 4,
		VolumeUp = 24,
		VolumeDown = 25,
		Headsethook = 79,
		Menu = 82,
		MediaPlayPause = 85,
		MediaStop = 86,
		MediaNext = 87,
		MediaPrevious = 88,
		MediaPlay = 126,
		MediaPause = 127
	}
}
