// Stand-in of the Android platform: android.view.MotionEvent, one pointer's touch.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/MotionEvent", DoNotGenerateAcw=true)]
	public sealed class MotionEvent : Java.Lang.Object {

		float x, y;

		// A touch the device's screen gives, at a point of the view it goes to.
		internal MotionEvent (MotionEventActions action, float x, float y)
		{
			Action = action;
			this.x = x;
			this.y = y;
			EventTime = Android.OS.SystemClock.UptimeMillis ();
		}

		// A copy, which stays as it is while the event given is used again.
		public static MotionEvent Obtain (MotionEvent other)
		{
			return new MotionEvent (other.Action, other.x, other.y) { EventTime = other.EventTime };
		}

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
