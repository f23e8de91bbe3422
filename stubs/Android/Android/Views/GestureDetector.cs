// Stand-in of the Android platform: android.view.GestureDetector, which tells a listener of the gestures in
// a stream of touches: here the press and the tap.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/GestureDetector", DoNotGenerateAcw=true)]
	public class GestureDetector : Java.Lang.Object {

		readonly IOnGestureListener listener;

		public GestureDetector (IOnGestureListener listener)
		{
			this.listener = listener;
		}

		public virtual bool OnTouchEvent (MotionEvent ev)
		{
			// Every up reports OnSingleTapUp here and every other action gives false; Android also
			// weighs movement and time, and reports long presses, scrolls, flings and double taps.
			switch (ev.ActionMasked) {
			case MotionEventActions.Down:
				return listener.OnDown (ev);
			case MotionEventActions.Up:
				return listener.OnSingleTapUp (ev);
			}
			return false;
		}

		[Register ("android/view/GestureDetector$OnGestureListener", "", "")]
		public interface IOnGestureListener : IJavaObject {
			bool OnDown (MotionEvent e);
			void OnLongPress (MotionEvent e);
			bool OnSingleTapUp (MotionEvent e);
		}

		[Register ("android/view/GestureDetector$OnDoubleTapListener", "", "")]
		public interface IOnDoubleTapListener : IJavaObject {
			bool OnDoubleTap (MotionEvent e);
			bool OnDoubleTapEvent (MotionEvent e);
		}

		[Register ("android/view/GestureDetector$SimpleOnGestureListener", DoNotGenerateAcw=true)]
		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener {

			public virtual bool OnDown (MotionEvent e)
			{
				return false;
			}

			public virtual void OnLongPress (MotionEvent e)
			{
			}

			public virtual bool OnSingleTapUp (MotionEvent e)
			{
				return false;
			}

			public virtual bool OnDoubleTap (MotionEvent e)
			{
				return false;
			}

			public virtual bool OnDoubleTapEvent (MotionEvent e)
			{
				return false;
			}
		}
	}
}
