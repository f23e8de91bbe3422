// Stand-in of the Android platform: android.widget.AbsListView.OnScrollListener SCROLL_STATE_* constants.
namespace Android.Widget {

	public enum ScrollState {
		Idle = 0,
		TouchScroll = 1,
		Fling = 2
	}
}
