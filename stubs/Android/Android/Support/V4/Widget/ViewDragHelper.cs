// Stand-in of the Android support library v4: android.support.v4.widget.ViewDragHelper. A touch down
// on a child its callback accepts captures it, moves drag it (clamped by the callback) and the lift
// releases it with the speed of the last move. Settling has no animation: the first ContinueSettling
// step puts the view at its final place.
using System;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.Widget {

	using View = global::Android.Views.View;

	[Register ("android/support/v4/widget/ViewDragHelper", DoNotGenerateAcw=true)]
	public class ViewDragHelper : Java.Lang.Object {

		public const int StateIdle = 0;
		public const int StateDragging = 1;
		public const int StateSettling = 2;

		readonly ViewGroup parent;
		readonly Callback callback;
		View captured_view;
		int drag_state;
		int active_pointer_id = -1;
		float last_x, last_y, x_velocity, y_velocity;
		long last_time;
		int final_left, final_top;
		bool release_in_progress;

		ViewDragHelper (ViewGroup forParent, Callback cb)
		{
			// Unlike the library, which throws IllegalArgumentException for a null parent or
			// callback, this stub keeps a null and fails only when it is first used.
			parent = forParent;
			callback = cb;
		}

		public static ViewDragHelper Create (ViewGroup forParent, Callback cb)
		{
			return new ViewDragHelper (forParent, cb);
		}

		public int ViewDragState {
			get { return drag_state; }
		}

		public View CapturedView {
			get { return captured_view; }
		}

		public bool SmoothSlideViewTo (View child, int finalLeft, int finalTop)
		{
			captured_view = child;
			active_pointer_id = -1;
			bool sliding = ForceSettleCapturedViewAt (finalLeft, finalTop);
			if (!sliding && drag_state == StateIdle)
				captured_view = null;
			return sliding;
		}

		public bool SettleCapturedViewAt (int finalLeft, int finalTop)
		{
			CheckReleaseInProgress ("settleCapturedViewAt");
			return ForceSettleCapturedViewAt (finalLeft, finalTop);
		}

		// Flings to the far end of the range in the direction of the release speed.
		public void FlingCapturedView (int minLeft, int minTop, int maxLeft, int maxTop)
		{
			CheckReleaseInProgress ("flingCapturedView");
			int left = x_velocity > 0 ? maxLeft : x_velocity < 0 ? minLeft : Math.Min (Math.Max (captured_view.Left, minLeft), maxLeft);
			int top = y_velocity > 0 ? maxTop : y_velocity < 0 ? minTop : Math.Min (Math.Max (captured_view.Top, minTop), maxTop);
			ForceSettleCapturedViewAt (left, top);
		}

		void CheckReleaseInProgress (string method)
		{
			if (!release_in_progress)
				throw new Java.Lang.IllegalStateException ("Cannot " + method + " outside of a call to Callback#onViewReleased");
		}

		bool ForceSettleCapturedViewAt (int finalLeft, int finalTop)
		{
			if (captured_view.Left == finalLeft && captured_view.Top == finalTop) {
				SetDragState (StateIdle);
				return false;
			}
			final_left = finalLeft;
			final_top = finalTop;
			SetDragState (StateSettling);
			return true;
		}

		public bool ContinueSettling (bool deferCallbacks)
		{
			if (drag_state == StateSettling) {
				int dx = final_left - captured_view.Left;
				int dy = final_top - captured_view.Top;
				if (dx != 0)
					OffsetLeftAndRight (captured_view, dx);
				if (dy != 0)
					captured_view.OffsetTopAndBottom (dy);
				if (dx != 0 || dy != 0)
					callback.OnViewPositionChanged (captured_view, final_left, final_top, dx, dy);
				// deferCallbacks is ignored: when it is true the library posts this change to idle
				// to the parent's message queue, whereas here it happens at once.
				SetDragState (StateIdle);
			}
			return drag_state == StateSettling;
		}

		// Like the real helper, reports the settle's end to the callback without moving the view.
		public void Abort ()
		{
			Cancel ();
			if (drag_state == StateSettling)
				callback.OnViewPositionChanged (captured_view, final_left, final_top, final_left - captured_view.Left, final_top - captured_view.Top);
			SetDragState (StateIdle);
		}

		void Cancel ()
		{
			active_pointer_id = -1;
			x_velocity = y_velocity = 0;
		}

		void SetDragState (int state)
		{
			if (drag_state != state) {
				drag_state = state;
				callback.OnViewDragStateChanged (state);
				if (state == StateIdle)
					captured_view = null;
			}
		}

		public bool ShouldInterceptTouchEvent (MotionEvent ev)
		{
			// Unlike the library, which also captures a view on a move past the touch slop, this
			// stub captures here only on a down over the settling view, so the parent intercepts
			// no other gesture.
			switch (ev.ActionMasked) {
			case MotionEventActions.Down:
				SaveMotion (ev);
				var child = FindTopChildUnder ((int) ev.GetX (), (int) ev.GetY ());
				if (child == captured_view && drag_state == StateSettling)
					TryCaptureViewForDrag (child, ev.GetPointerId (0));
				break;
			case MotionEventActions.Up:
			case MotionEventActions.Cancel:
				Cancel ();
				break;
			}
			return drag_state == StateDragging;
		}

		public void ProcessTouchEvent (MotionEvent ev)
		{
			switch (ev.ActionMasked) {
			case MotionEventActions.Down:
				SaveMotion (ev);
				TryCaptureViewForDrag (FindTopChildUnder ((int) ev.GetX (), (int) ev.GetY ()), ev.GetPointerId (0));
				break;
			case MotionEventActions.Move:
				if (drag_state == StateDragging) {
					// Positions come from the event's first pointer, whatever pointer is active;
					// the library follows the active pointer and hands the drag to another one
					// when it lifts, which this stub does not.
					int dx = (int) (ev.GetX () - last_x);
					int dy = (int) (ev.GetY () - last_y);
					long dt = ev.EventTime - last_time;
					if (dt > 0) {
						x_velocity = dx * 1000f / dt;
						y_velocity = dy * 1000f / dt;
					}
					DragTo (captured_view.Left + dx, captured_view.Top + dy, dx, dy);
					SaveMotion (ev);
				}
				break;
			case MotionEventActions.Up:
				if (drag_state == StateDragging)
					DispatchViewReleased (x_velocity, y_velocity);
				Cancel ();
				break;
			case MotionEventActions.Cancel:
				if (drag_state == StateDragging)
					DispatchViewReleased (0, 0);
				Cancel ();
				break;
			}
		}

		void SaveMotion (MotionEvent ev)
		{
			last_x = ev.GetX ();
			last_y = ev.GetY ();
			last_time = ev.EventTime;
		}

		bool TryCaptureViewForDrag (View child, int pointerId)
		{
			if (child == captured_view && active_pointer_id == pointerId)
				return true;
			if (child == null || !callback.TryCaptureView (child, pointerId))
				return false;
			active_pointer_id = pointerId;
			captured_view = child;
			callback.OnViewCaptured (child, pointerId);
			SetDragState (StateDragging);
			return true;
		}

		void DragTo (int left, int top, int dx, int dy)
		{
			int old_left = captured_view.Left;
			int old_top = captured_view.Top;
			int clamped_x = dx != 0 ? callback.ClampViewPositionHorizontal (captured_view, left, dx) : left;
			int clamped_y = dy != 0 ? callback.ClampViewPositionVertical (captured_view, top, dy) : top;
			if (dx != 0)
				OffsetLeftAndRight (captured_view, clamped_x - old_left);
			if (dy != 0)
				captured_view.OffsetTopAndBottom (clamped_y - old_top);
			if (dx != 0 || dy != 0)
				callback.OnViewPositionChanged (captured_view, clamped_x, clamped_y, clamped_x - old_left, clamped_y - old_top);
		}

		void DispatchViewReleased (float xvel, float yvel)
		{
			release_in_progress = true;
			callback.OnViewReleased (captured_view, xvel, yvel);
			release_in_progress = false;
			if (drag_state == StateDragging)
				SetDragState (StateIdle);
		}

		static void OffsetLeftAndRight (View view, int offset)
		{
			view.Left += offset;
			view.Right += offset;
		}

		View FindTopChildUnder (int x, int y)
		{
			for (int i = parent.ChildCount - 1; i >= 0; i--) {
				var child = parent.GetChildAt (i);
				if (x >= child.Left && x < child.Right && y >= child.Top && y < child.Bottom)
					return child;
			}
			return null;
		}

		[Register ("android/support/v4/widget/ViewDragHelper$Callback", DoNotGenerateAcw=true)]
		public abstract class Callback : Java.Lang.Object {

			public virtual void OnViewDragStateChanged (int state)
			{
			}

			public virtual void OnViewPositionChanged (View changedView, int left, int top, int dx, int dy)
			{
			}

			public virtual void OnViewCaptured (View capturedChild, int activePointerId)
			{
			}

			public virtual void OnViewReleased (View releasedChild, float xvel, float yvel)
			{
			}

			public abstract bool TryCaptureView (View child, int pointerId);

			public virtual int ClampViewPositionHorizontal (View child, int left, int dx)
			{
				return 0;
			}

			public virtual int ClampViewPositionVertical (View child, int top, int dy)
			{
				return 0;
			}
		}
	}
}
