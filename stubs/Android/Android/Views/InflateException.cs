// Stand-in of the Android platform: android.view.InflateException, a layout that cannot be made.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/InflateException", DoNotGenerateAcw=true)]
	public class InflateException : Java.Lang.Exception {

		public InflateException (string message)
			: base (message)
		{
		}
	}
}
