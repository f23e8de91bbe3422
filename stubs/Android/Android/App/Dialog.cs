// Stand-in of the Android platform: android.app.Dialog.
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/Dialog", DoNotGenerateAcw=true)]
	public class Dialog : Java.Lang.Object {
	}
}
