// Stand-in of the Android platform: the modes of android.view.View.MeasureSpec.
namespace Android.Views {

	public enum MeasureSpecMode {
		AtMost = -2147483648,
		Unspecified = 0,
		Exactly = 1073741824
	}
}
