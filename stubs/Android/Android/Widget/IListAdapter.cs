// Stand-in of the Android platform: android.widget.ListAdapter.
using Android.Runtime;

namespace Android.Widget {

	[Register ("android/widget/ListAdapter", "", "")]
	public interface IListAdapter : IAdapter {
		bool AreAllItemsEnabled ();
		bool IsEnabled (int position);
	}
}
