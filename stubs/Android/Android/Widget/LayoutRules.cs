// Stand-in of the Android platform: android.widget.RelativeLayout rule verbs.
namespace Android.Widget {

	public enum LayoutRules {
		Below = 3,
		AlignParentBottom = 12
	}
}
