/*
 * A FrameLayout that hosts the player as its first child. It creates a PlayerDragHelper only after
 * the first global layout, once its height is known, then sets IsReady and raises Ready. Until
 * then, Open or Close calls are queued as a single pending Ready handler, and the state getters
 * return closed defaults. It tracks last_known_player_top from the helper's events and reapplies
 * that offset in OnLayout, so an ordinary layout pass leaves the player where it is. While a drag
 * is in progress, layout is skipped altogether.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using Selbevio.Android.Extensions;
using Selbevio.Android.Util;

namespace Selbevio.Android.UI
{
    public class PlayerSlider : FrameLayout, ViewTreeObserver.IOnGlobalLayoutListener
    {
        PlayerDragHelper player_drag_helper;
        int last_known_player_top; // the last position we know about the player while dragging it around
        int handle_height; // the height of the clickable region we're keeping around for player's top header
        bool supports_heavy_animation;
        bool on_ready_open_close_animated; // Must match the default value at initialization

        public PlayerSlider (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
            InitializeAttributes (context, attrs, defStyle);
            Initialize ();
        }

        public PlayerSlider (Context context, IAttributeSet attrs) : base (context,attrs)
        {
            InitializeAttributes (context, attrs,0);
            Initialize ();
        }

        /// <summary>
        /// This constructor reads no attributes, so handle_height stays 0 and heavy animation stays
        /// off.
        /// </summary>
        public PlayerSlider (Context context) : base (context)
        {
            Initialize ();
        }

        public event Action Ready;

        public bool IsReady { get; private set; }

        void Initialize()
        {
            // The helper is built in OnGlobalLayout, because the parent's measured height is only
            // known after layout.
            ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        void InitializePlayerDragHelper()
        {
            // handle_height becomes the helper's TopOffset, meaning the height of the footer band
            // and of the open-state grab band.
            player_drag_helper = new PlayerDragHelper (Context, this, Resource.Id.player_drag_drawer, handle_height);
            // The player starts at Height, just below the visible area.
            last_known_player_top = Height;
            player_drag_helper.Dragged += player_drag_helper_Dragged;
            player_drag_helper.Opened += player_drag_helper_Opened;
            player_drag_helper.Closed += player_drag_helper_Closed;
            // IsReady is set before Ready fires, so any queued OpenOnReady or CloseOnReady runs
            // against a ready helper.
            IsReady = true;
            var handler = Ready;
            if (handler != null) handler();
        }

        void InitializeAttributes(Context context, IAttributeSet attrs, int defStyle)
        {
            var ta = context.ObtainStyledAttributes(attrs, Resource.Styleable.PlayerSlider, defStyle, 0);
            // If the attribute is absent, the default is 75 pixels.
            handle_height = ta.GetDimensionPixelSize(1, 75); // defaultPanelHeight
            supports_heavy_animation = ta.GetBoolean(0, false); // heavyAnimation
            ta.Recycle();
        }

        void OpenOnReady()
        {
            // The handler unsubscribes itself, so a queued open runs only once.
            Ready -= OpenOnReady;
            player_drag_helper.Open(on_ready_open_close_animated);
        }

        void CloseOnReady()
        {
            Ready -= CloseOnReady;
            player_drag_helper.Close(on_ready_open_close_animated);
        }

        void player_drag_helper_Dragged(object sender, PlayerDraggedEventArgs e)
        {
            last_known_player_top = e.Top;
        }

        void player_drag_helper_Opened(object sender, EventArgs e)
        {
            last_known_player_top = 0;
        }

        void player_drag_helper_Closed(object sender, EventArgs e)
        {
            // A closed player rests at the footer top when the footer is shown, and at Height
            // otherwise.
            last_known_player_top = player_drag_helper.IsVisibleAsFooter ? player_drag_helper.PlayerTopWhenDisplayedAsFooter : Height;
        }

        public bool IsVisibleAsFooter {
            // Before Ready, this and the getters below report closed, not as a footer, a height of
            // 0 and idle.
            get { return player_drag_helper == null ? false : player_drag_helper.IsVisibleAsFooter; }
        }

        public bool IsOpened {
            get { return player_drag_helper == null ? false : player_drag_helper.IsOpened; }
        }

        public int PlayerExpandedHeight {
            get { return player_drag_helper == null ? 0 : player_drag_helper.PlayerExpandedHeight; }
        }

        public int PlayerDragState {
            get { return player_drag_helper == null ? ViewDragHelper.StateIdle : player_drag_helper.ViewDragState; }
        }

        /// <summary>
        /// Handlers added before the helper exists are not attached, and nothing attaches them
        /// later. Dragged, Opened and Closed only work for subscriptions made after Ready.
        /// </summary>
        public event EventHandler<PlayerDraggedEventArgs> Dragged {
            add {
                if (player_drag_helper != null)
                    player_drag_helper.Dragged += value;
            }
            remove {
                if (player_drag_helper != null)
                    player_drag_helper.Dragged -= value;
            }
        }

        public event EventHandler Opened {
            add {
                if (player_drag_helper != null)
                    player_drag_helper.Opened += value;
            }
            remove {
                if (player_drag_helper != null)
                    player_drag_helper.Opened -= value;
            }
        }

        public event EventHandler Closed {
            add {
                if (player_drag_helper != null)
                    player_drag_helper.Closed += value;
            }
            remove {
                if (player_drag_helper != null)
                    player_drag_helper.Closed -= value;
            }
        }

        /// <summary>
        /// This event has no null guard, so the helper must already exist when a handler is added
        /// or removed.
        /// </summary>
        public event EventHandler FooterActivated {
            add { player_drag_helper.FooterActivated += value; }
            remove { player_drag_helper.FooterActivated -= value; }
        }

        /// <summary>
        /// These overloads pass the heavyAnimation attribute as the animated flag.
        /// </summary>
        public void ShowPlayerAsFooter (Action completed)
        {
            if (player_drag_helper != null)
                player_drag_helper.ShowPlayerAsFooter (supports_heavy_animation, completed);
        }

        public void ShowPlayerAsFooter (bool animated ,Action completed)
        {
            if (player_drag_helper != null)
                player_drag_helper.ShowPlayerAsFooter (animated, completed);
        }

        public void HidePlayerAsFooter (Action completed)
        {
            if (player_drag_helper != null)
                player_drag_helper.HidePlayerAsFooter (supports_heavy_animation, completed);
        }

        public void HidePlayerAsFooter (bool animated, Action completed)
        {
            if (player_drag_helper != null)
                player_drag_helper.HidePlayerAsFooter (animated, completed);
        }

        public void Close (bool animated)
        {
            if (player_drag_helper != null)
                player_drag_helper.Close (animated);
            else {
                // Before Ready, only the last Open or Close call counts. Each removes the opposite
                // handler and overwrites the shared animated flag.
                on_ready_open_close_animated = animated;
                Ready -= OpenOnReady;
                Ready += CloseOnReady;
            }
        }

        public void Open (bool animated)
        {
            if (player_drag_helper != null)
                player_drag_helper.Open (animated);
            else {
                on_ready_open_close_animated = animated;
                Ready -= CloseOnReady;
                Ready += OpenOnReady;
            }
        }

        protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
        {
            // Layout is skipped while dragging, so a layout pass does not undo the helper's
            // offsets.
            if (player_drag_helper != null && player_drag_helper.ViewDragState == ViewDragHelper.StateDragging)
                return;

            base.OnLayout (changed, left, top, right, bottom);
            View playerContentView = GetChildAt (0);
            if (player_drag_helper != null) {
                // if idle or just settling, make sure the top is where the player is currently displayed
                if (player_drag_helper.ViewDragState == ViewDragHelper.StateIdle ||
                    player_drag_helper.ViewDragState == ViewDragHelper.StateSettling) {
                    // After the base layout positions the child, it is shifted by
                    // last_known_player_top. Example: at the footer top of 925, the child is
                    // offset by 925.
                    playerContentView.OffsetTopAndBottom (last_known_player_top);
                }
            } else {
                // Before the helper exists, the player is pushed a full Height down, out of view.
                playerContentView.OffsetTopAndBottom (Height);
            }
        }

        public override bool OnTouchEvent (MotionEvent e)
        {
            if (player_drag_helper != null)
                return player_drag_helper.ProcessTouchEvent (e) || IsOpened;
            return base.OnTouchEvent (e) || IsOpened;
        }

        protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged (w, h, oldw, oldh);

            if (player_drag_helper != null) {
                // When the size changes, the helper re-reads its height. A closed player then gets
                // a new resting top computed from the new sizes.
                player_drag_helper.OnMeasurementsChanged ();

                if (!IsOpened) {
                    last_known_player_top = player_drag_helper.IsVisibleAsFooter ? player_drag_helper.PlayerTopWhenDisplayedAsFooter : Height;
                }
            }
        }

        #region ViewTreeObserver.IOnGlobalLayoutListener implementation

        public void OnGlobalLayout ()
        {
            // The listener is removed after the first call, so only one helper is ever created.
            InitializePlayerDragHelper();
            ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
        }
        #endregion
    }
}
