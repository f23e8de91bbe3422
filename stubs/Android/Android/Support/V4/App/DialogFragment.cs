// Stand-in of the Android support library v4: android.support.v4.app.DialogFragment, a fragment shown
// in its own dialog: the dialog is made before the view, holds the view, shows while the fragment is
// started and goes with it.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App {

	using View = global::Android.Views.View;

	[Register ("android/support/v4/app/DialogFragment", DoNotGenerateAcw=true)]
	public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener {

		public const int StyleNoTitle = 1;
		public const int StyleNoFrame = 2;

		Dialog dialog;
		int theme;
		bool view_destroyed, dismissed;

		public DialogFragment ()
		{
		}

		protected DialogFragment (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Dialog Dialog {
			get { return dialog; }
		}

		// The stand-in's dialogs have no title bar or frame to drop, so only the theme is kept.
		public virtual void SetStyle (int style, int theme)
		{
			if (theme != 0)
				this.theme = theme;
		}

		public virtual void Show (FragmentManager manager, string tag)
		{
			dismissed = false;
			manager.BeginTransaction ().Add (this, tag).Commit ();
		}

		public virtual int Show (FragmentTransaction transaction, string tag)
		{
			dismissed = false;
			return transaction.Add (this, tag).Commit ();
		}

		public virtual void Dismiss ()
		{
			DismissInternal ();
		}

		void DismissInternal ()
		{
			if (dismissed)
				return;
			dismissed = true;
			if (dialog != null)
				dialog.Dismiss ();
			if (manager != null)
				manager.BeginTransaction ().Remove (this).Commit ();
		}

		public virtual Dialog OnCreateDialog (Bundle savedInstanceState)
		{
			return new Dialog (Activity, theme);
		}

		public virtual void OnCancel (IDialogInterface dialog)
		{
		}

		public virtual void OnDismiss (IDialogInterface dialog)
		{
			if (!view_destroyed)
				DismissInternal ();
		}

		internal override LayoutInflater GetLayoutInflater (Bundle savedInstanceState)
		{
			view_destroyed = false;
			dialog = OnCreateDialog (savedInstanceState);
			return LayoutInflater.From (dialog.Context);
		}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
			if (View != null)
				dialog.SetContentView (View);
			dialog.SetOnCancelListener (this);
			dialog.SetOnDismissListener (this);
		}

		public override void OnStart ()
		{
			base.OnStart ();
			dialog.Show ();
		}

		public override void OnStop ()
		{
			base.OnStop ();
			dialog.Hide ();
		}

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			view_destroyed = true;
			dialog.Dismiss ();
			dialog = null;
		}
	}
}
