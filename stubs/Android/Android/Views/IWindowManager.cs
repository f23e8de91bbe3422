// Stand-in of the Android platform: android.view.WindowManager.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/WindowManager", "", "")]
	public interface IWindowManager : IJavaObject {
		Display DefaultDisplay { get; }
	}
}
