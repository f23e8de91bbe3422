// Stand-in of the Android platform: android.widget.SpinnerAdapter.
using Android.Runtime;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/SpinnerAdapter", "", "")]
	public interface ISpinnerAdapter : IAdapter {
		View GetDropDownView (int position, View convertView, ViewGroup parent);
	}
}
