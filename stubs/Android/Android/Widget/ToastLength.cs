// Stand-in of the Android platform: android.widget.Toast LENGTH_SHORT and LENGTH_LONG.
namespace Android.Widget {

	public enum ToastLength {
		Short = 0,
		Long = 1
	}
}
