// Stand-in of the Android platform: android.view.Window FEATURE_* constants.
namespace Android.Views {

	public enum WindowFeatures {
		NoTitle = 1
	}
}
