// Stand-in of the Android platform: android.widget.Filter, what narrows an adapter's items.
using Android.Runtime;

namespace Android.Widget {

	[Register ("android/widget/Filter", DoNotGenerateAcw=true)]
	public abstract class Filter : Java.Lang.Object {
	}
}
