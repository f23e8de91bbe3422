// Stand-in of the Android platform: android.app.Dialog, a window over an activity. Showing and
// dismissing keep their state and tell the listeners; its content sits in its window's decor view.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App {

	[Register ("android/app/Dialog", DoNotGenerateAcw=true)]
	public class Dialog : Java.Lang.Object, IDialogInterface {

		readonly Context context;
		Window window;
		bool created;
		bool cancelable = true;
		IDialogInterfaceOnCancelListener cancel_listener;
		IDialogInterfaceOnDismissListener dismiss_listener;

		public Dialog (Context context)
			: this (context, 0)
		{
		}

		/// <summary>
		/// This stub ignores the theme, unlike Android, where it styles the dialog's window.
		/// </summary>
		public Dialog (Context context, int theme)
		{
			this.context = context;
		}

		protected Dialog (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Context Context {
			get { return context; }
		}

		public virtual Window Window {
			get { return window ?? (window = new Window (context)); }
		}

		public bool IsShowing { get; private set; }

		// The dialogs shown, the last one on top (what the device's screen shows).
		internal static readonly List<Dialog> Shown = new List<Dialog> ();

		internal bool Cancelable {
			get { return cancelable; }
		}

		/// <summary>
		/// In this stub the call always gives true and sets no feature, unlike Android, where the
		/// feature changes the window and the result says whether it is supported.
		/// </summary>
		public bool RequestWindowFeature (int featureId)
		{
			return true;
		}

		public virtual void SetContentView (View view)
		{
			var decor = (ViewGroup) Window.DecorView;
			decor.RemoveAllViews ();
			decor.AddView (view);
		}

		public virtual void SetContentView (int layoutResID)
		{
			var decor = (ViewGroup) Window.DecorView;
			decor.RemoveAllViews ();
			LayoutInflater.From (context).Inflate (layoutResID, decor);
		}

		public virtual View FindViewById (int id)
		{
			return Window.DecorView.FindViewById (id);
		}

		public virtual void SetCancelable (bool flag)
		{
			cancelable = flag;
		}

		// Touches outside are the device's.
		public virtual void SetCanceledOnTouchOutside (bool cancel)
		{
		}

		public virtual void SetOnCancelListener (IDialogInterfaceOnCancelListener listener)
		{
			cancel_listener = listener;
		}

		public virtual void SetOnDismissListener (IDialogInterfaceOnDismissListener listener)
		{
			dismiss_listener = listener;
		}

		protected virtual void OnCreate (Bundle savedInstanceState)
		{
		}

		public virtual void Show ()
		{
			Window.DecorView.Visibility = ViewStates.Visible;
			Window.DecorView.DispatchAttachedToWindow (true);
			if (IsShowing)
				return;
			if (!created) {
				created = true;
				OnCreate (null);
			}
			IsShowing = true;
			Shown.Add (this);
		}

		// Out of sight, still showing.
		public virtual void Hide ()
		{
			Window.DecorView.Visibility = ViewStates.Gone;
		}

		public virtual void Dismiss ()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			Shown.Remove (this);
			if (dismiss_listener != null)
				dismiss_listener.OnDismiss (this);
			Window.DecorView.DispatchAttachedToWindow (false);
		}

		public virtual void Cancel ()
		{
			if (IsShowing && cancel_listener != null)
				cancel_listener.OnCancel (this);
			Dismiss ();
		}

		public virtual void OnBackPressed ()
		{
			if (cancelable)
				Cancel ();
		}
	}
}
