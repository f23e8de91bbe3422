// Stand-in of the Android platform: android.widget.WrapperListAdapter, a list adapter around another.
using Android.Runtime;

namespace Android.Widget {

	[Register ("android/widget/WrapperListAdapter", "", "")]
	public interface IWrapperListAdapter : IListAdapter {
		IListAdapter WrappedAdapter { get; }
	}
}
