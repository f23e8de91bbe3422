// Stand-in of the Android platform: android.view.WindowManager.LayoutParams SOFT_INPUT_* flags.
using System;

namespace Android.Views {

	[Flags]
	public enum SoftInput {
		StateAlwaysVisible = 5,
		AdjustPan = 32
	}
}
