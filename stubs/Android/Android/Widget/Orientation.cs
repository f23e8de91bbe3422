// Stand-in of the Android platform: android.widget.LinearLayout HORIZONTAL and VERTICAL.
namespace Android.Widget {

	public enum Orientation {
		Horizontal = 0,
		Vertical = 1
	}
}
