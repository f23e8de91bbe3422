// Stand-in of the Android platform: android.view.inputmethod.InputMethodManager, the on-screen keyboard.
// It keeps which view it is shown for.
using Android.OS;
using Android.Runtime;

namespace Android.Views.InputMethods {

	[Register ("android/view/inputmethod/InputMethodManager", DoNotGenerateAcw=true)]
	public sealed class InputMethodManager : Java.Lang.Object {

		View served;

		public bool ShowSoftInput (View view, ShowFlags flags)
		{
			if (view == null || !view.Enabled)
				return false;
			served = view;
			return true;
		}

		public bool HideSoftInputFromWindow (IBinder windowToken, HideSoftInputFlags flags)
		{
			if (served == null || served.WindowToken != windowToken)
				return false;
			served = null;
			return true;
		}
	}
}
