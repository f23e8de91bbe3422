// Stand-in of the SwipeToRefresh binding (namespace SwipeToRefresh.Widget): a SwipeRefreshLayout whose
// pull hint shows in the action bar. While enabled and not refreshing, a pull down of the trigger
// distance starts refreshing and raises Refresh. The colours and the indicator's layout and texts
// are only drawn, so they are not kept.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace SwipeToRefresh.Widget {

	public class SwipeRefreshLayout : ViewGroup {

		const float TriggerDistance = 120;

		float down_y = -1;

		public SwipeRefreshLayout (Context context)
			: base (context)
		{
		}

		public SwipeRefreshLayout (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public event EventHandler Refresh;

		// Setting it does not raise Refresh.
		public bool Refreshing { get; set; }

		public void SetColorScheme (int colorRes1, int colorRes2, int colorRes3, int colorRes4)
		{
		}

		public void SetActionBarSwipeIndicatorLayout (int layoutResId, int textViewResId)
		{
		}

		public void SetActionBarSwipeIndicatorText (int resId)
		{
		}

		public void SetActionBarSwipeIndicatorRefreshingText (int resId)
		{
		}

		public override bool OnTouchEvent (MotionEvent e)
		{
			if (!Enabled || Refreshing)
				return false;
			switch (e.ActionMasked) {
			case MotionEventActions.Down:
				down_y = e.GetY ();
				break;
			case MotionEventActions.Move:
				if (down_y >= 0 && e.GetY () - down_y > TriggerDistance) {
					down_y = -1;
					Refreshing = true;
					var handler = Refresh;
					if (handler != null)
						handler (this, EventArgs.Empty);
				}
				break;
			case MotionEventActions.Up:
			case MotionEventActions.Cancel:
				down_y = -1;
				break;
			}
			return true;
		}
	}
}
