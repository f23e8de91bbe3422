// Stand-in of the Android platform: the visibility of a view (android.view.View VISIBLE, INVISIBLE, GONE).
namespace Android.Views {

	public enum ViewStates {
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}
}
