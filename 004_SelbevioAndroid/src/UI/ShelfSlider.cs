/*
 * Slides a shelf, the first child of this FrameLayout, up into view and back down below the
 * visible area using a ViewDragHelper. Show slides it to top 0 and schedules Hide on the main
 * thread after a delay read from an integer resource. Hide, and every drag release, slides it to
 * top = Height. A nested callback captures every touch, stops the pending hide and tracks whether
 * the shelf moved, so a release without movement fires ActionHandler. OnFinishInflate must run
 * before Show, Hide, OnTouchEvent or OnLayout do any work.
 */
using Android.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Selbevio.Android.Extensions;
using Selbevio.Android.Util;
using System;

namespace Selbevio.Android.UI
{
    public class ShelfSlider : FrameLayout
    {
    public TextView PrimaryTextView { get; private set; }
    public TextView SecondaryTextView { get; private set; }

    ViewDragHelper drag_helper;
    ViewDragHelper.Callback drag_helper_callback;
    Hyena.ICancelable hide_future;
    static Action<Action> po;
    View shelf;
    /// <summary>
    /// True only while the shelf's top is at 0; it is set only from the drag callback's position
    /// updates.
    /// </summary>
    bool is_open;
    int visible_millis;
    /// <summary>
    /// Set once OnFinishInflate has found the shelf and built the drag helper.
    /// </summary>
    bool initialized;
    /// <summary>
    /// Cleared when a drag starts and set when a position step moves down by more than the touch
    /// slop; a release while it is still false counts as a tap.
    /// </summary>
    bool shelf_has_moved;
    static int touch_slop;
    public EventHandler ActionHandler;

    public ShelfSlider (Context context, IAttributeSet attrs) : base (context, attrs)
    {
      Init (context);
    }

    public ShelfSlider (Context context) : base (context)
    {
      Init (context);
    }

    void Init (Context context)
    {
      var view_configuration = ViewConfiguration.Get (context);
      touch_slop = view_configuration.ScaledTouchSlop;
    }

    protected override void OnFinishInflate ()
    {
      base.OnFinishInflate ();

      shelf = GetChildAt (0);
      PrimaryTextView = shelf.FindViewById<TextView> (Resource.Id.PrimaryText);
      SecondaryTextView = shelf.FindViewById<TextView> (Resource.Id.SecondaryText);

      drag_helper_callback = new DragHelperCallback (this);
      drag_helper = ViewDragHelper.Create (this, drag_helper_callback);
      visible_millis = Resources.GetInteger (Resource.Integer.old_gamepad_feedback_transition_slide_in_seconds);

      initialized = true;
    }

    public void Show ()
    {
      if (is_open || !initialized) {
        return;
      }

      // The slide starts from wherever the shelf is now. Its alpha drops to 0 and each settling
      // step sets it back to 1, and the scheduled hide fires unless a later Show, Hide or drag
      // cancels it.
      CancelHideFuture ();
      drag_helper.Abort ();
      if (drag_helper.SmoothSlideViewTo (shelf, 0, 0)) {
        shelf.ChangeAlpha (0);
        shelf.RequestLayout ();
        ContinueSettling ();
      }

      hide_future = Hyena.Future.ScheduleOnce (
        TimeSpan.FromMilliseconds (visible_millis),
        Hide,
        Hyena.ThreadAssist.ProxyToMain
      );
    }

    public void Hide ()
    {
      if (!initialized) {
        return;
      }

      CancelHideFuture ();
      drag_helper.Abort ();
      // Top = Height puts the shelf just below the container's visible area.
      if (drag_helper.SmoothSlideViewTo (shelf, 0, Height)) {
        ContinueSettling ();
      }
    }

    public override bool OnInterceptTouchEvent (MotionEvent ev)
    {
      return drag_helper.ShouldInterceptTouchEvent (ev);
    }

    public override bool OnTouchEvent (MotionEvent e)
    {
      if (!initialized) {
        return base.OnTouchEvent (e);
      }
      drag_helper.ProcessTouchEvent (e);

      // While the shelf is open or captured, every touch is reported as consumed, so the rest of
      // the gesture keeps reaching the drag helper.
      return base.OnTouchEvent (e) || drag_helper.CapturedView != null || is_open;
    }

    void ContinueSettling ()
    {
      // Advances one animation step and, while the helper still reports motion, reposts itself to
      // the main thread, so settling runs as a chain of posted steps.
      if (drag_helper.ContinueSettling (false)) {
        Hyena.ThreadAssist.ProxyToMainAlways (() => {
          shelf.ChangeAlpha (1);
          ContinueSettling ();
        });
      }
    }

    void CancelHideFuture ()
    {
      if (hide_future != null) {
        hide_future.Cancel ();
        hide_future = null;
      }
    }

    protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
    {
      base.OnLayout (changed, left, top, right, bottom);
      // Layout can reset child positions, so when no drag or settle is active the shelf is offset
      // again. Closed with Height 300, it moves down by 300; open, it stays in place.
      if (initialized && drag_helper.ViewDragState == ViewDragHelper.StateIdle) {
        var offset = is_open ? 0 : Height;
        shelf.OffsetTopAndBottom (offset);
      }
    }
    class DragHelperCallback : ViewDragHelper.Callback
    {
      readonly ShelfSlider shelf_slider;

      public DragHelperCallback (ShelfSlider shelfSlider)
      {
        shelf_slider = shelfSlider;
      }

      public override bool TryCaptureView (View child, int pointerId)
      {
        // Every touch is captured, and a new drag resets the tap flag and stops the auto-hide.
        shelf_slider.shelf_has_moved = false;
        shelf_slider.CancelHideFuture ();

        return true;
      }

      public override int ClampViewPositionVertical (View child, int top, int dy)
      {
        // Keeps the shelf from rising above the container top: a proposed top of -20 becomes 0,
        // while 150 stays 150.
        return Math.Max (top, 0);
      }

      public override void OnViewPositionChanged (View child, int left, int top, int dx, int dy)
      {
        base.OnViewPositionChanged (child, left, top, dx, dy);
        
        if (DeviceHelper.IsGingerbreadOrLower) {
          ViewCompat.PostInvalidateOnAnimation (
            (View)shelf_slider.Parent, 
            shelf_slider.Left, shelf_slider.Top, 
            shelf_slider.Right, shelf_slider.Bottom
          );
        }

        // dy is the change since the last position, so a drag made only of small steps does not
        // set the flag.
        if (dy > touch_slop) {
          shelf_slider.shelf_has_moved = true;
        }

        shelf_slider.is_open = top == 0;
      }

      public override void OnViewReleased (View child, float xVel, float yVel)
      {
        base.OnViewReleased (child, xVel, yVel);
        if (!shelf_slider.shelf_has_moved && shelf_slider.ActionHandler != null) {
          shelf_slider.ActionHandler (this, EventArgs.Empty);
        }

        shelf_slider.CancelHideFuture ();

        // Every release closes the shelf: a downward fling is bounded to top = Height, and any
        // other release settles there.
        if (yVel > 0) {
          shelf_slider.drag_helper.CompatibleFlingView (child, 0, shelf_slider.Height, 0, shelf_slider.Height);
        } else {
          shelf_slider.drag_helper.SettleCapturedViewAt (0, shelf_slider.Height);
        }

        shelf_slider.ContinueSettling ();
      }
    }
    }
}
