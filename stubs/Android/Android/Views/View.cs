// Stand-in of the Android platform: android.view.View.
// It keeps what the code sets and reads back (visibility, tag, enabled, padding, bounds, listeners...);
// drawing does nothing and measuring gives the plain default size; with no layout passes, a view in a
// window is as wide as the screen and one given a fixed size has it.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views {

	[Register ("android/view/View", DoNotGenerateAcw=true)]
	public class View : Java.Lang.Object {

		Context context;
		IOnClickListener click_listener;
		IOnLongClickListener long_click_listener;
		IOnTouchListener touch_listener;
		IOnCreateContextMenuListener context_menu_listener;
		ViewTreeObserver tree_observer;
		int min_width, min_height;
		bool focused;

		public View (Context context)
		{
			this.context = context;
		}

		public View (Context context, IAttributeSet attrs)
			: this (context, attrs, 0)
		{
		}

		// From a layout: the id, visibility, padding and the states the element sets.
		public View (Context context, IAttributeSet attrs, int defStyleAttr)
			: this (context)
		{
			var a = attrs as LayoutInflater.AttributeSet;
			if (a == null)
				return;
			Id = a.GetAttributeResourceValue (LayoutInflater.AttributeSet.AndroidNamespace, "id", -1);
			string visibility = a.GetText ("visibility");
			Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			int padding = a.GetDimension ("padding", 0);
			SetPadding (a.GetDimension ("paddingLeft", padding), a.GetDimension ("paddingTop", padding),
					a.GetDimension ("paddingRight", padding), a.GetDimension ("paddingBottom", padding));
			Clickable = a.GetText ("clickable") == "true";
			Focusable = a.GetText ("focusable") == "true";
			Enabled = a.GetText ("enabled") != "false";
		}

		protected View (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Context Context {
			get { return context; }
		}

		public virtual Resources Resources {
			get { return context == null ? null : context.Resources; }
		}

		public virtual int Id { get; set; } = -1;
		public virtual Java.Lang.Object Tag { get; set; }
		public virtual ViewStates Visibility { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Clickable { get; set; }
		public virtual bool LongClickable { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public virtual float Alpha { get; set; } = 1;
		public virtual float ScaleX { get; set; } = 1;
		public virtual float ScaleY { get; set; } = 1;
		public virtual Android.Views.Animations.Animation Animation { get; set; }
		public virtual Drawable Background { get; set; }
		ViewGroup.LayoutParams layout_params;

		// No layout pass sizes a view here: one given a fixed size has it at once.
		public virtual ViewGroup.LayoutParams LayoutParameters {
			get { return layout_params; }
			set {
				layout_params = value;
				if (value != null && value.Width > 0)
					Right = Left + value.Width;
				if (value != null && value.Height > 0)
					Bottom = Top + value.Height;
			}
		}
		public IViewParent Parent { get; internal set; }

		// The token of the window the view's tree is shown in (the host sets it on the tree's root).
		IBinder window_token;

		public virtual IBinder WindowToken {
			get { return RootView.window_token; }
			internal set { window_token = value; }
		}

		public virtual View RootView {
			get {
				View root = this;
				while (root.Parent is View)
					root = (View) root.Parent;
				return root;
			}
		}

		public virtual ViewTreeObserver ViewTreeObserver {
			get {
				View root = RootView;
				return root.tree_observer ?? (root.tree_observer = new ViewTreeObserver ());
			}
		}

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width {
			get { return Right - Left; }
		}
		public int Height {
			get { return Bottom - Top; }
		}
		public int ScrollX { get; set; }
		public int ScrollY { get; set; }

		public virtual int PaddingLeft { get; private set; }
		public virtual int PaddingTop { get; private set; }
		public virtual int PaddingRight { get; private set; }
		public virtual int PaddingBottom { get; private set; }

		public virtual void SetPadding (int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
		}

		public virtual void SetBackgroundDrawable (Drawable background)
		{
			Background = background;
		}

		public virtual void SetBackgroundResource (int resid)
		{
			Background = resid == 0 ? null : Resources.GetDrawable (resid);
		}

		public virtual void SetBackgroundColor (Color color)
		{
			Background = new ColorDrawable (color);
		}

		// This view or the first one below it with the id, else null.
		public View FindViewById (int id)
		{
			if (Id == id)
				return this;
			var group = this as ViewGroup;
			for (int i = 0; group != null && i < group.ChildCount; i++) {
				View found = group.GetChildAt (i).FindViewById (id);
				if (found != null)
					return found;
			}
			return null;
		}

		public T FindViewById<T> (int id)
			where T : View
		{
			return (T) FindViewById (id);
		}

		public static View Inflate (Context context, int resource, ViewGroup root)
		{
			return LayoutInflater.From (context).Inflate (resource, root);
		}

		// Work for the UI thread, run in order on the main looper.
		static Handler ui_handler;

		static Handler UiHandler {
			get { return ui_handler ?? (ui_handler = new Handler (Looper.MainLooper)); }
		}

		public bool Post (Action action)
		{
			return UiHandler.Post (action);
		}

		public bool PostDelayed (Action action, long delayMillis)
		{
			return UiHandler.PostDelayed (action, delayMillis);
		}

		public bool RemoveCallbacks (Action action)
		{
			UiHandler.RemoveCallbacks (action);
			return true;
		}

		// Listeners and the events Xamarin makes of them.

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public virtual void SetOnClickListener (IOnClickListener l)
		{
			click_listener = l;
			if (l != null)
				Clickable = true;
		}

		public virtual void SetOnLongClickListener (IOnLongClickListener l)
		{
			long_click_listener = l;
			if (l != null)
				LongClickable = true;
		}

		public virtual void SetOnTouchListener (IOnTouchListener l)
		{
			touch_listener = l;
		}

		public virtual void SetOnCreateContextMenuListener (IOnCreateContextMenuListener l)
		{
			context_menu_listener = l;
			if (l != null)
				LongClickable = true;
		}

		// The context menu its listener fills, kept for the host to show; false when it has no item.
		internal IContextMenu ContextMenu { get; private set; }

		// The context menu shown over the activity (one at a time) until an item is picked or it is closed.
		internal static IContextMenu Shown { get; set; }

		public virtual bool ShowContextMenu ()
		{
			var menu = new MenuBuilder ();
			if (context_menu_listener != null)
				context_menu_listener.OnCreateContextMenu (menu, this, null);
			ContextMenu = menu;
			if (menu.Count > 0)
				Shown = menu;
			return menu.Count > 0;
		}

		// The long-click listener and handlers first; when none takes it, the context menu.
		public virtual bool PerformLongClick ()
		{
			bool handled = long_click_listener != null && long_click_listener.OnLongClick (this);
			if (!handled && LongClick != null) {
				var args = new LongClickEventArgs (true);
				LongClick (this, args);
				handled = args.Handled;
			}
			return handled || ShowContextMenu ();
		}

		public virtual bool PerformClick ()
		{
			bool handled = false;
			if (click_listener != null) {
				click_listener.OnClick (this);
				handled = true;
			}
			if (Click != null) {
				Click (this, EventArgs.Empty);
				handled = true;
			}
			return handled;
		}

		// A touch as the window hands it to this view: its touch listener and handlers first, then OnTouchEvent.
		internal bool DispatchTouch (MotionEvent e)
		{
			if (Enabled && touch_listener != null && touch_listener.OnTouch (this, e))
				return true;
			if (Enabled && Touch != null) {
				var args = new TouchEventArgs (true, e);
				Touch (this, args);
				if (args.Handled)
					return true;
			}
			return OnTouchEvent (e);
		}

		// A clickable view clicks when the finger goes up on it.
		public virtual bool OnTouchEvent (MotionEvent e)
		{
			if (!Clickable && !LongClickable)
				return false;
			if (Enabled && e.ActionMasked == MotionEventActions.Up)
				PerformClick ();
			return true;
		}

		// Focus.

		public bool RequestFocus ()
		{
			if (!Focusable || Visibility != ViewStates.Visible)
				return false;
			if (!focused) {
				focused = true;
				OnFocusChanged (true, FocusSearchDirection.Forward, null);
			}
			return true;
		}

		public bool RequestFocusFromTouch ()
		{
			return RequestFocus ();
		}

		public virtual void ClearFocus ()
		{
			if (!focused)
				return;
			focused = false;
			OnFocusChanged (false, FocusSearchDirection.Forward, null);
		}

		protected virtual void OnFocusChanged (bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
		{
			var h = FocusChange;
			if (h != null)
				h (this, new FocusChangeEventArgs (gainFocus));
		}

		// Animation: as on a device with animations off, an animation ends as soon as it starts.

		public virtual void StartAnimation (Android.Views.Animations.Animation animation)
		{
			Animation = animation;
			if (animation != null)
				animation.RunOn (this);
		}

		public virtual void ClearAnimation ()
		{
			if (Animation != null)
				Animation.Cancel ();
			Animation = null;
		}

		public virtual ViewPropertyAnimator Animate ()
		{
			return new ViewPropertyAnimator (this);
		}

		// Layout and measuring: the plain default size; the bounds are what Layout sets.

		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }

		protected virtual int SuggestedMinimumWidth {
			get { return min_width; }
		}

		protected virtual int SuggestedMinimumHeight {
			get { return min_height; }
		}

		public virtual void SetMinimumWidth (int minWidth)
		{
			min_width = minWidth;
		}

		public virtual void SetMinimumHeight (int minHeight)
		{
			min_height = minHeight;
		}

		public void Measure (int widthMeasureSpec, int heightMeasureSpec)
		{
			OnMeasure (widthMeasureSpec, heightMeasureSpec);
		}

		protected virtual void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension (GetDefaultSize (SuggestedMinimumWidth, widthMeasureSpec),
					GetDefaultSize (SuggestedMinimumHeight, heightMeasureSpec));
		}

		public static int GetDefaultSize (int size, int measureSpec)
		{
			return MeasureSpec.GetMode (measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize (measureSpec);
		}

		protected void SetMeasuredDimension (int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public virtual void Layout (int l, int t, int r, int b)
		{
			int old_w = Width, old_h = Height;
			bool changed = l != Left || t != Top || r != Right || b != Bottom;
			Left = l;
			Top = t;
			Right = r;
			Bottom = b;
			if (changed && (old_w != Width || old_h != Height))
				OnSizeChanged (Width, Height, old_w, old_h);
			OnLayout (changed, l, t, r, b);
		}

		protected virtual void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
		}

		protected virtual void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
		}

		public virtual void RequestLayout ()
		{
		}

		public virtual void OffsetTopAndBottom (int offset)
		{
			Top += offset;
			Bottom += offset;
		}

		public virtual void ScrollTo (int x, int y)
		{
			if (x == ScrollX && y == ScrollY)
				return;
			int old_x = ScrollX, old_y = ScrollY;
			ScrollX = x;
			ScrollY = y;
			OnScrollChanged (x, y, old_x, old_y);
		}

		protected virtual void OnScrollChanged (int l, int t, int oldl, int oldt)
		{
		}

		public virtual void ComputeScroll ()
		{
		}

		public virtual void GetHitRect (Rect outRect)
		{
			outRect.Left = Left;
			outRect.Top = Top;
			outRect.Right = Right;
			outRect.Bottom = Bottom;
		}

		// Adds up the bounds of the view and its parents.
		public virtual void GetLocationOnScreen (int[] outLocation)
		{
			int x = 0, y = 0;
			for (View v = this; v != null; v = v.Parent as View) {
				x += v.Left - (v == this ? 0 : v.ScrollX);
				y += v.Top - (v == this ? 0 : v.ScrollY);
			}
			outLocation [0] = x;
			outLocation [1] = y;
		}

		public virtual void GetWindowVisibleDisplayFrame (Rect outRect)
		{
			View root = RootView;
			outRect.Left = outRect.Top = 0;
			outRect.Right = root.Width;
			outRect.Bottom = root.Height;
		}

		public virtual void BringToFront ()
		{
			var group = Parent as ViewGroup;
			if (group != null)
				group.BringChildToFront (this);
		}

		// Drawing does nothing.

		public virtual void Invalidate ()
		{
		}

		public virtual void Draw (Canvas canvas)
		{
			OnDraw (canvas);
		}

		protected virtual void OnDraw (Canvas canvas)
		{
		}

		protected virtual void OnFinishInflate ()
		{
		}

		// The inflater's call once the view and its children are made.
		internal void FinishInflate ()
		{
			OnFinishInflate ();
		}

		// In a shown window: its window's decor view is attached when its activity resumes or its
		// dialog shows, and a view added to an attached group is attached with it.
		internal bool AttachedToWindow { get; private set; }

		internal void DispatchAttachedToWindow (bool attached)
		{
			if (AttachedToWindow == attached)
				return;
			AttachedToWindow = attached;
			// No layout pass measures it here: in a window, it is as wide as the screen.
			if (attached && MeasuredWidth == 0 && Resources != null)
				MeasuredWidth = Resources.DisplayMetrics.WidthPixels;
			if (attached)
				OnAttachedToWindow ();
			var group = this as ViewGroup;
			for (int i = 0; group != null && i < group.ChildCount; i++)
				group.GetChildAt (i).DispatchAttachedToWindow (attached);
			if (!attached)
				OnDetachedFromWindow ();
		}

		protected virtual void OnAttachedToWindow ()
		{
		}

		protected virtual void OnDetachedFromWindow ()
		{
		}

		[Register ("android/view/View$OnClickListener", "", "")]
		public interface IOnClickListener : IJavaObject {
			void OnClick (View v);
		}

		[Register ("android/view/View$OnLongClickListener", "", "")]
		public interface IOnLongClickListener : IJavaObject {
			bool OnLongClick (View v);
		}

		[Register ("android/view/View$OnCreateContextMenuListener", "", "")]
		public interface IOnCreateContextMenuListener : IJavaObject {
			void OnCreateContextMenu (IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
		}

		[Register ("android/view/View$OnTouchListener", "", "")]
		public interface IOnTouchListener : IJavaObject {
			bool OnTouch (View v, MotionEvent e);
		}

		public class LongClickEventArgs : EventArgs {

			public LongClickEventArgs (bool handled)
			{
				Handled = handled;
			}

			public bool Handled { get; set; }
		}

		public class TouchEventArgs : EventArgs {

			public TouchEventArgs (bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }
			public MotionEvent Event { get; private set; }
		}

		public class FocusChangeEventArgs : EventArgs {

			public FocusChangeEventArgs (bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; private set; }
		}

		// A measure spec packs a mode in the two high bits and a size in the rest.
		public class MeasureSpec : Java.Lang.Object {

			const int ModeMask = 3 << 30;

			public static int MakeMeasureSpec (int size, MeasureSpecMode mode)
			{
				return (size & ~ModeMask) | ((int) mode & ModeMask);
			}

			public static MeasureSpecMode GetMode (int measureSpec)
			{
				return (MeasureSpecMode) (measureSpec & ModeMask);
			}

			public static int GetSize (int measureSpec)
			{
				return measureSpec & ~ModeMask;
			}
		}
	}
}
