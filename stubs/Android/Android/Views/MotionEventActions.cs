// Stand-in of the Android platform: android.view.MotionEvent ACTION_* constants.
using System;

namespace Android.Views {

	[Flags]
	public enum MotionEventActions {
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		PointerDown = 5,
		PointerUp = 6,
		Mask = 255,
		PointerIndexMask = 65280
	}
}
