// Stand-in of the Android platform: the ActivityInfo.SCREEN_ORIENTATION_* values (real values).
namespace Android.Content.PM {

	public enum ScreenOrientation {
		Landscape = 0
	}
}
