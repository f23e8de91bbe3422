// Stand-in of the Android platform: android.widget.Filterable.
using Android.Runtime;

namespace Android.Widget {

	[Register ("android/widget/Filterable", "", "")]
	public interface IFilterable : IJavaObject {
		Filter Filter { get; }
	}
}
