// Stand-in of the Android platform: android.view.Gravity constants.
using System;

namespace Android.Views {

	[Flags]
	public enum GravityFlags {
		CenterHorizontal = 1,
		Left = 3,
		Right = 5,
		CenterVertical = 16,
		Center = 17,
		Top = 48,
		Bottom = 80
	}
}
