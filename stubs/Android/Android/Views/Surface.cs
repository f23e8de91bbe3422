// Stand-in of the Android platform: android.view.Surface, a buffer a device composes to screen.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/Surface", DoNotGenerateAcw=true)]
	public class Surface : Java.Lang.Object {
	}
}
