// Stand-in of the Android platform: android.view.ViewParent, what holds a view.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/ViewParent", "", "")]
	public interface IViewParent : IJavaObject {
	}
}
