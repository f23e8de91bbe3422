/*
 * Slides a player view up and down inside its parent using the support library ViewDragHelper.
 * Three resting tops matter: 0 when fully open, the parent height minus TopOffset when shown as a
 * footer, and the parent height when hidden. The nested DragHelperCallback decides which touches
 * may grab the player, clamps its position, and raises Dragged, Opened and Closed as it moves. On
 * release it picks a spot to settle at. ContinueSettling then advances the settle by reposting
 * itself through ThreadAssist until ViewDragHelper reports it is done, and finally runs the
 * pending completion action. The owner must feed touch events through ShouldInterceptTouchEvent
 * and ProcessTouchEvent, and call OnMeasurementsChanged when the parent resizes, because every
 * position is derived from the parent's measured height.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Util;
using Android.Support.V4.Widget;
using Android.Support.V4.View;

using Hyena;

using Selbevio.Android.Extensions;
using Selbevio.Android.Util;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// Top is the player view's Top in parent pixels, read when the Dragged event was raised.
    /// </summary>
    public class PlayerDraggedEventArgs : EventArgs
    {
        public PlayerDraggedEventArgs (int top) { Top = top; }
        public int Top { get; private set; }
    }

    public class PlayerDragHelper
    {

        const string TAG = "PlayerDragHelper"; // logging tag

        ViewDragHelper drag_helper;
        ViewDragHelper.Callback drag_helper_callback;
        View player_content_view;
        ViewGroup parent;
        int player_content_view_id;
        /// <summary>
        /// This holds the parent's MeasuredHeight, read in the constructor and again in
        /// OnMeasurementsChanged. While it is 0, ShowPlayerAsFooter and HidePlayerAsFooter only
        /// record their intent and store the callback.
        /// </summary>
        int player_expanded_height = 0;
        /// <summary>
        /// This completion action is set by ShowPlayerAsFooter or HidePlayerAsFooter. It is invoked
        /// and cleared by the next ContinueSettling call that finds settling finished.
        /// </summary>
        Action settling_complete_callback;
        bool is_visible_as_footer;
        bool is_opened;
        /// <summary>
        /// This is a copy of the last Down event taken while the player was open, and null
        /// otherwise. TryCaptureView uses it to allow a drag only when that touch began within the
        /// top TopOffset pixels.
        /// </summary>
        MotionEvent last_down_event;

        // used to determine how much of the player shows when minimuzed
        public int TopOffset; // offset so shadow overlaps view

        /// <summary>
        /// These two flags make Opened and Closed alternate. Raising one turns itself off and turns
        /// the other on. A position strictly between the ends turns both back on, so repeated moves
        /// at an extreme raise nothing.
        /// </summary>
        bool can_raise_opened_event = true;
        bool can_raise_closed_event = true;

        class DragHelperCallback : ViewDragHelper.Callback
        {
            /// <summary>
            /// This is set false on each capture and true only when the view moves downward (dy
            /// &gt; 0). OnViewReleased reads it to tell a tap from a drag.
            /// </summary>
            bool captured_view_has_moved;
            PlayerDragHelper player_drag_helper;

            public DragHelperCallback (PlayerDragHelper playerDragHelper)
            {
                player_drag_helper = playerDragHelper;
            }

            public override bool TryCaptureView (View child, int pointerId)
            {
                var try_capture = false;

                // Only the player view itself can be captured; a touch on any other child returns
                // false.
                if (child.Id == player_drag_helper.player_content_view_id) {
                    // whenever the player is open, only allow it to be slid while touching the player header bar
                    if (player_drag_helper.IsOpened && player_drag_helper.last_down_event != null) {
                        // The pointer is looked up in the saved Down event. The check on the next
                        // line confirms the saved event holds that same pointer id.
                        var index = player_drag_helper.last_down_event.FindPointerIndex (pointerId);
                        if (player_drag_helper.last_down_event.GetPointerId (index) == pointerId) {
                            // check the current touch event's top
                            try_capture = player_drag_helper.last_down_event.GetY (index) <= player_drag_helper.TopOffset;
                        }
                    } else {
                        // While the player is closed, or no Down event was saved, the player can
                        // be grabbed anywhere.
                        try_capture = true;
                    }

                    if (try_capture) {
                        captured_view_has_moved = false;
                    }
                }
                return try_capture;
            }

            public override int ClampViewPositionVertical (View child, int top, int dy)
            {
                // Example: parent 1000 px and TopOffset 75 give a closedTop of 925. A proposed top
                // of -20 becomes 0, 500 stays 500, and 960 becomes 925. A drag therefore never
                // pushes the player below the footer position.
                int closedTop = player_drag_helper.PlayerTopWhenDisplayedAsFooter;

                if (top < 0) {
                    return 0; // fully open
                } else if (top <= closedTop) {
                    return top; // partially open
                } else {
                    return closedTop; // closed
                }
            }

            public override void OnViewPositionChanged (View child, int left, int top, int dx, int dy)
            {
                base.OnViewPositionChanged (child, left, top, dx, dy);

                if (DeviceHelper.IsGingerbreadOrLower) {
                    // ICS has this baked in, below it we need to manually invalidate
                    ViewCompat.PostInvalidateOnAnimation ((View)child.Parent);
                }

                // update captured view movement state
                if (dy > 0)
                    captured_view_has_moved = true;
                else if (dy == 0)
                    return;

                // The view's actual Top is read here, after the helper has moved it, instead of
                // using the top argument.
                var playerContentViewTop = player_drag_helper.player_content_view.Top;

                // Notify view is being dragged
                {
                    var dragged = player_drag_helper.Dragged;
                    if (dragged != null) {
                        dragged (player_drag_helper, new PlayerDraggedEventArgs(playerContentViewTop));
                    }
                }

                // Notify if view open or closed
                {
                    // Reaching 0 marks the player opened and queues OnOpened. A top at or below
                    // the footer position queues OnClosed. In both cases the can_raise flags stop
                    // a repeat.
                    if (playerContentViewTop == 0) {
                        player_drag_helper.is_opened = true;
                        ThreadAssist.ProxyToMainAlways (player_drag_helper.OnOpened);
                    } else if (playerContentViewTop >= player_drag_helper.PlayerTopWhenDisplayedAsFooter) {
                        ThreadAssist.ProxyToMainAlways (player_drag_helper.OnClosed);
                    } else {
                        // These reset the event providers so the no events are
                        // raised when the player is at the top/bottom.
                        // When a view is dragged from one place to another (if top happens
                        // to be at either extremes) we can then raise events for both open and close
                        player_drag_helper.can_raise_closed_event = player_drag_helper.can_raise_opened_event = true;
                    }

                    // The player isn't opened if its part of the way up the screen
                    if (playerContentViewTop > 0)
                        player_drag_helper.is_opened = false;
                }
            }

            public override void OnViewReleased (View child, float xVel, float yVel)
            {
                base.OnViewReleased (child, xVel, yVel);
                // closedTop is the footer top, the lowest spot a release can settle to.
                int closedTop = player_drag_helper.PlayerTopWhenDisplayedAsFooter;

                // user tapped player without moving (tapping side/bottom minimizes player)
                if (!captured_view_has_moved && child.Top == player_drag_helper.PlayerTopWhenDisplayedAsFooter) {
                    player_drag_helper.OnFooterActivated ();
                    return;
                }

                // Example: an upward fling (yVel < 0) goes to top 0, and a downward one goes to
                // closedTop. With no velocity on a 1000 px parent, a top of 100 or less settles
                // open and anything lower settles at the footer.
                if (yVel < 0) {
                    // Fling player open
                    player_drag_helper.drag_helper.CompatibleFlingView (child, 0, 0, 0, 0);
                } else if (yVel > 0) {
                    // Fling player closed
                    player_drag_helper.drag_helper.CompatibleFlingView (child, 0, closedTop, 0, closedTop);
                } else if (child.Top <= player_drag_helper.PlayerExpandedHeight * 0.1) {
                    player_drag_helper.drag_helper.SettleCapturedViewAt (0, 0);
                } else {
                    player_drag_helper.drag_helper.SettleCapturedViewAt (0, closedTop);
                }

                // This starts the settle loop; the flings and settles above only set a target.
                player_drag_helper.ContinueSettling ();
            }
        }

        /// <summary>
        /// Create instance of dragging helper with drag helper loading and displaying immediately
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="parent">Parent.</param>
        /// <param name="playerId">Player identifier.</param>
        /// <param name="topOffset">Top offset.</param>
        public PlayerDragHelper (Context context, ViewGroup parent, int playerId, int topOffset)
        {
            this.parent = parent;
            player_content_view = parent.FindViewById (playerId);
            player_content_view_id = playerId;
            drag_helper_callback = new DragHelperCallback (this);
            drag_helper = ViewDragHelper.Create (parent, drag_helper_callback);
            TopOffset = topOffset;
            // If the parent hasn't been measured yet, this is 0 until OnMeasurementsChanged runs.
            player_expanded_height = parent.MeasuredHeight;
        }

        public int PlayerExpandedHeight {
            get { return player_expanded_height; }
        }

        /// <summary>
        /// Raised when the player is tapped, without any downward movement, while it rests at the
        /// footer position.
        /// </summary>
        public event EventHandler FooterActivated;

        void OnFooterActivated ()
        {
            var handler = FooterActivated;
            if (handler != null) {
                handler (this, EventArgs.Empty);
            }
        }

        public event EventHandler<PlayerDraggedEventArgs> Dragged;
        public event EventHandler Opened;
        public event EventHandler Closed;

        public void Close (bool animated)
        {
            if (IsOpened) {
                // When the footer is shown, closing targets the footer top. Otherwise the player
                // is slid fully off the bottom to the parent height.
                int top = is_visible_as_footer ? PlayerTopWhenDisplayedAsFooter : PlayerExpandedHeight;
                // Any ongoing drag or settle is aborted before a new slide starts.
                drag_helper.Abort ();
                if (animated) {
                    // SmoothSlideViewTo returns false when there is nothing to animate, so the
                    // closed state and the event are applied at once.
                    if (drag_helper.SmoothSlideViewTo (player_content_view, 0, top)) {
                        ContinueSettling ();
                    } else {
                        is_opened = false;
                        OnClosed ();
                    }
                } else {
                    // Jumps straight to the closed position without animating.
                    UpdatePlayerAsFooterPosition (top);
                    is_opened = false;
                    OnClosed ();
                }
            }
        }

        public void Open (bool animated)
        {
            if (!IsOpened) {
                drag_helper.Abort ();
                if (animated) {
                    if (drag_helper.SmoothSlideViewTo (player_content_view, 0, 0)) {
                        // The player is set to alpha 0 as the slide starts. The first reposted
                        // step of ContinueSettling sets it back to 1.
                        player_content_view.ChangeAlpha(0);
                        RequestLayout ();
                        ContinueSettling ();
                    } else {
                        is_opened = true;
                        OnOpened ();
                    }
                } else {
                    // Without animation, the view jumps straight to top 0 and the state is set at
                    // once.
                    UpdatePlayerAsFooterPosition (0);
                    RequestLayout ();
                    is_opened = true;
                    OnOpened ();
                }
            }
        }

        public void ShowPlayerAsFooter (bool animated, Action completed)
        {
            if (IsVisibleAsFooter)
                return;

            // The flag is set before the early returns below. An open or moving player still
            // records that it should rest at the footer, and Close later reads that.
            is_visible_as_footer = true;

            if (IsOpened || drag_helper.ViewDragState != ViewDragHelper.StateIdle)
                return;

            // Until the parent is measured, the player is not moved. The callback is stored and
            // not run now.
            if (PlayerExpandedHeight <= 0) {
                settling_complete_callback = completed;
                return;
            }

            drag_helper.Abort ();
            // BringToFront keeps the footer drawn above its siblings.
            player_content_view.BringToFront ();
            if (!animated) {
                UpdatePlayerAsFooterPosition (PlayerTopWhenDisplayedAsFooter);
                RequestLayout ();
                if (completed != null)
                    completed ();
            } else {
                settling_complete_callback = completed;
                // If no slide is needed, the stored callback is not run here; it waits for a later
                // finished ContinueSettling.
                if (drag_helper.SmoothSlideViewTo (player_content_view, 0, PlayerTopWhenDisplayedAsFooter))
                    ContinueSettling ();
            }
        }

        public void OnMeasurementsChanged ()
        {
            // The height is re-read and any drag in progress is aborted, because targets computed
            // from the old height would now be wrong.
            player_expanded_height = parent.MeasuredHeight;
            drag_helper.Abort ();
        }

        public void HidePlayerAsFooter (bool animated, Action completed)
        {
            if (!IsVisibleAsFooter)
                return;

            // As in ShowPlayerAsFooter, the flag changes even when an open or moving player makes
            // the call return early.
            is_visible_as_footer = false;

            if (IsOpened || drag_helper.ViewDragState != ViewDragHelper.StateIdle)
                return;

            if (PlayerExpandedHeight <= 0) {
                settling_complete_callback = completed;
                return;
            }

            drag_helper.Abort ();
            if (!animated) {
                // Hiding moves the player to the parent height, just out of view.
                UpdatePlayerAsFooterPosition (PlayerExpandedHeight);
                if (completed != null)
                    completed ();
            } else {
                settling_complete_callback = completed;
                if (drag_helper.SmoothSlideViewTo (player_content_view, 0, PlayerExpandedHeight))
                    ContinueSettling ();
            }
        }

        public bool ShouldInterceptTouchEvent (MotionEvent e)
        {
            return drag_helper.ShouldInterceptTouchEvent (e);
        }

        public bool ProcessTouchEvent (MotionEvent e)
        {
            // On a Down while open, the event is copied with MotionEvent.Obtain, because the
            // framework reuses event objects. A Down while closed clears the saved event, so any
            // touch may capture the player.
            if (IsOpened && e.ActionMasked == MotionEventActions.Down) {
                last_down_event = MotionEvent.Obtain (e);
            } else if (e.ActionMasked == MotionEventActions.Down) {
                last_down_event = null;
            }

            drag_helper.ProcessTouchEvent (e);

            // Returning true if this event has been captured or should be captured
            return drag_helper.CapturedView != null;
        }

        public void ContinueSettling ()
        {
            // ContinueSettling(false) returns true while the view is still moving. Each step then
            // reposts itself, so the animation advances one step per pass. When it returns false,
            // the stored callback runs once and is cleared.
            if (drag_helper.ContinueSettling (false)) {
                RequestLayout ();
                ThreadAssist.ProxyToMainAlways (() => {
                    player_content_view.ChangeAlpha(1f);
                    ContinueSettling ();
                });
            } else {
                if (settling_complete_callback != null)
                    settling_complete_callback ();
                settling_complete_callback = null;
            }
        }

        public void RequestLayout ()
        {
            if (player_content_view != null)
                player_content_view.RequestLayout ();
        }

        public bool IsOpened {
            get { return is_opened; }
        }

        public int ViewDragState {
            get { return drag_helper.ViewDragState; }
        }

        public bool IsVisibleAsFooter {
            get { return is_visible_as_footer; }
        }

        public int PlayerTopWhenDisplayedAsFooter {
            // Example: an expanded height of 1000 and a TopOffset of 75 put the footer at top 925.
            get { return PlayerExpandedHeight - TopOffset; }
        }

        void UpdatePlayerAsFooterPosition (int top)
        {
            // OffsetTopAndBottom takes a delta, so the current top is subtracted. Moving from 925
            // to 0 offsets by -925.
            player_content_view.OffsetTopAndBottom (top - player_content_view.Top);
        }

        void OnOpened ()
        {
            // See the paired flags above: a second OnOpened with no close in between does nothing.
            if (!can_raise_opened_event)
                return;

            can_raise_opened_event = false;
            can_raise_closed_event = true;

            var handler = Opened;
            if (handler != null)
                handler (this, EventArgs.Empty);
        }

        void OnClosed ()
        {
            if (!can_raise_closed_event)
                return;

            can_raise_closed_event = false;
            can_raise_opened_event = true;

            var handler = Closed;
            if (handler != null)
                handler (this, EventArgs.Empty);
        }
    }
}
