// Stand-in of the Android platform: android.app.AlertDialog, a dialog with a title, a message or a
// view, a list of choices and up to three buttons. A button click tells its handler and closes the
// dialog; a choice click tells the choice handler.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App {

	[Register ("android/app/AlertDialog", DoNotGenerateAcw=true)]
	public class AlertDialog : Dialog {

		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;
		public const int ButtonNeutral = -3;

		readonly LinearLayout content;
		readonly TextView message;
		readonly Dictionary<int, Button> buttons = new Dictionary<int, Button> ();

		protected AlertDialog (Context context)
			: base (context)
		{
			content = new LinearLayout (context) { Orientation = Orientation.Vertical };
			message = new TextView (context) { Visibility = ViewStates.Gone };
			content.AddView (message);
			SetContentView (content);
		}

		public void SetMessage (string message)
		{
			this.message.Text = message;
			this.message.Visibility = message == null ? ViewStates.Gone : ViewStates.Visible;
		}

		public virtual Button GetButton (int whichButton)
		{
			Button button;
			buttons.TryGetValue (whichButton, out button);
			return button;
		}

		void Build (Builder b)
		{
			if (b.title != null)
				content.AddView (new TextView (Context) { Text = b.title }, 0);
			if (b.message != null)
				SetMessage (b.message);
			if (b.view != null)
				content.AddView (b.view);
			if (b.items != null) {
				for (int i = 0; i < b.items.Length; i++) {
					int which = i;
					var item = new TextView (Context) { Text = b.items [i] };
					// A choice click here only tells the handler; on Android the clicked row is
					// also marked as the checked one in the list.
					item.Click += (sender, e) => b.item_handler (this, new DialogClickEventArgs (which));
					content.AddView (item);
				}
			}
			foreach (var entry in b.buttons) {
				int which = entry.Key;
				EventHandler<DialogClickEventArgs> handler = entry.Value.Item2;
				var button = new Button (Context) { Text = entry.Value.Item1 };
				button.Click += (sender, e) => {
					if (handler != null)
						handler (this, new DialogClickEventArgs (which));
					Dismiss ();
				};
				buttons [which] = button;
				content.AddView (button);
			}
			SetCancelable (b.cancelable);
			if (b.cancel_listener != null)
				SetOnCancelListener (b.cancel_listener);
		}

		[Register ("android/app/AlertDialog$Builder", DoNotGenerateAcw=true)]
		public class Builder : Java.Lang.Object {

			readonly Context context;
			internal string title;
			internal string message;
			internal View view;
			internal string[] items;
			internal EventHandler<DialogClickEventArgs> item_handler;
			internal readonly SortedDictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>> buttons =
				new SortedDictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>> ();
			internal bool cancelable = true;
			internal IDialogInterfaceOnCancelListener cancel_listener;

			public Builder (Context context)
			{
				this.context = context;
			}

			public Builder SetTitle (string title)
			{
				this.title = title;
				return this;
			}

			public Builder SetMessage (string message)
			{
				this.message = message;
				return this;
			}

			public virtual Builder SetView (View view)
			{
				this.view = view;
				return this;
			}

			public virtual Builder SetCancelable (bool cancelable)
			{
				this.cancelable = cancelable;
				return this;
			}

			public virtual Builder SetOnCancelListener (IDialogInterfaceOnCancelListener onCancelListener)
			{
				cancel_listener = onCancelListener;
				return this;
			}

			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler)
			{
				buttons [ButtonPositive] = Tuple.Create (text, handler);
				return this;
			}

			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler)
			{
				buttons [ButtonNegative] = Tuple.Create (text, handler);
				return this;
			}

			public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler)
			{
				buttons [ButtonNeutral] = Tuple.Create (text, handler);
				return this;
			}

			/// <summary>
			/// This stub ignores checkedItem and starts with no item checked, unlike Android, which
			/// shows that item as selected (-1 there meaning none).
			/// </summary>
			public Builder SetSingleChoiceItems (string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				this.items = items;
				item_handler = handler;
				return this;
			}

			public virtual AlertDialog Create ()
			{
				var dialog = new AlertDialog (context);
				dialog.Build (this);
				return dialog;
			}
		}
	}
}
