// Stand-in of the Android platform: android.view.inputmethod.InputMethodManager HIDE_* flags.
using System;

namespace Android.Views.InputMethods {

	[Flags]
	public enum HideSoftInputFlags {
		None = 0,
		ImplicitOnly = 1
	}
}
