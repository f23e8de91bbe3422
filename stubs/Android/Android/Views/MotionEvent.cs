// Stand-in of the Android platform: android.view.MotionEvent, one pointer's touch.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/MotionEvent", DoNotGenerateAcw=true)]
	public sealed class MotionEvent : Java.Lang.Object {

		float x, y;

		public MotionEventActions Action { get; set; }

		// In milliseconds of uptime, as SystemClock.UptimeMillis gives.
		public long EventTime { get; private set; }

		public MotionEventActions ActionMasked {
			get { return Action & MotionEventActions.Mask; }
		}

		public float RawX {
			get { return x; }
		}

		public float RawY {
			get { return y; }
		}

		public float GetX ()
		{
			return x;
		}

		public float GetY ()
		{
			return y;
		}

		public float GetY (int pointerIndex)
		{
			return y;
		}

		// The one pointer has id 0 at index 0.
		public int GetPointerId (int pointerIndex)
		{
			return pointerIndex == 0 ? 0 : -1;
		}

		public int FindPointerIndex (int pointerId)
		{
			return pointerId == 0 ? 0 : -1;
		}
	}
}
