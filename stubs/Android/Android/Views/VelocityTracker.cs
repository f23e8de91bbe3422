// Stand-in of the Android platform: android.view.VelocityTracker, the speed of a pointer from its moves.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/VelocityTracker", DoNotGenerateAcw=true)]
	public sealed class VelocityTracker : Java.Lang.Object {

		float first_x, last_x;
		long first_time, last_time;
		int moves;

		public float XVelocity { get; private set; }

		public static VelocityTracker Obtain ()
		{
			return new VelocityTracker ();
		}

		public void AddMovement (MotionEvent e)
		{
			long now = e.EventTime;
			if (moves++ == 0 || e.ActionMasked == MotionEventActions.Down) {
				moves = 1;
				first_x = e.RawX;
				first_time = now;
			}
			last_x = e.RawX;
			last_time = now;
		}

		// Pixels per units milliseconds, between the first and the last move.
		public void ComputeCurrentVelocity (int units)
		{
			long ms = last_time - first_time;
			XVelocity = ms > 0 ? (last_x - first_x) * units / ms : 0;
		}

		public void Recycle ()
		{
			moves = 0;
			XVelocity = 0;
		}
	}
}
