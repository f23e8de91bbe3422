// Stand-in of the Android platform: android.view.KeyEvent.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/KeyEvent", DoNotGenerateAcw=true)]
	public class KeyEvent : Java.Lang.Object {
	}
}
