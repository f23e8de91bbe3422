/*
 * Row hooks for scroll state, badge animation reset and width.
 */
using Android.Widget;

namespace Selbevio.Android.UI
{
	public interface IListViewItem
	{
		void SetScrollState (ScrollState scrollState);
		void ResetBadgeAnimationState ();
		void SetWidth (int width);
	}
}
