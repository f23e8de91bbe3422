/*
 * Static front for showing dialogs, progress, web alerts, toasts and notifications. Each call is
 * forwarded to the static Implementation inherited from ImplementationContainer, so a
 * DialogManagerImplementationBase subclass must be in place before any call. The overloads fill
 * the arguments they omit with null. ShowConfirmDialog is the only method that builds anything
 * itself: it assembles a button dictionary and hands it to Show.
 */
using System;
using System.Collections.Generic;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.UI
{
	public sealed class DialogManager : ImplementationContainer<DialogManagerImplementationBase>
	{
		public static DialogInfo CurrentDialogInfo {
			get { return Implementation.CurrentDialogInfo; }
		}

		/// <summary>
		/// The single string goes into the title slot, and the message is null.
		/// </summary>
		public static void Show (string message, bool canCancel = true) 
		{
			Implementation.Show (message, null, null, null, canCancel);
		}

		public static void Show (string title, string message, bool canCancel = true) 
		{
			Implementation.Show (title, message, null, null, canCancel);
		}

		public static void Show (string title, string message, IDictionary<DialogButtonType, DialogButtonAttributes> buttons, bool canCancel = true) 
		{
			Implementation.Show (title, message, buttons, null, canCancel);
		}

		public static void Show (string title, string message, IDictionary<DialogButtonType, DialogButtonAttributes> buttons, IList<DialogInputField> inputFields, bool canCancel = true) 
		{
			Implementation.Show (title, message, buttons, inputFields, canCancel);
		}

		public static void ShowProgress (string title)
		{
			Implementation.ShowProgress (title);
		}

		public static void ShowProgress (string title, int progress)
		{
			Implementation.ShowProgress (title, progress);
		}

		/// <summary>
		/// The URL doubles as the title.
		/// </summary>
		public static void ShowWebAlert (string url, bool canCancel = true)
		{
			Implementation.ShowWebAlert (url, url, null, canCancel);
		}
		
		public static void ShowWebAlert (string title, string url, bool canCancel = true)
		{
			Implementation.ShowWebAlert (title, url, null, canCancel);
		}

		public static void ShowWebAlert (string title, string url, IDictionary<DialogButtonType, DialogButtonAttributes> buttons, bool canCancel = true)
		{
			Implementation.ShowWebAlert (title, url, buttons, canCancel);
		}

		public static void ShowToast (ToastType type, string message, bool isShort = true)
		{
			Implementation.ShowToast (type, message, isShort);
		}

		public static void ShowNotification (string primaryText, string secondaryText, EventHandler actionHandler, EventHandler dismissHandler = null)
		{
			Implementation.ShowNotification (primaryText, secondaryText, actionHandler, dismissHandler);
		}

		/// <summary>
		/// Null button titles fall back to the localized Ok and Cancel strings.
		/// </summary>
		public static void ShowConfirmDialog (string title, string message, Action confirmCallback = null, Action cancelCallback = null, string confirmTitle = null, bool canCancel = true, string cancelTitle = null)
		{
			if (confirmTitle == null) {
				confirmTitle = SelbevioCatalog.Ok;
			}

			if (cancelTitle == null) {
				cancelTitle = SelbevioCatalog.Cancel;
			}

			// The capacity is only an initial size, so adding the second button still works.
			var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> (1);

			DialogButtonAttributes confirmButton = new DialogButtonAttributes();
			confirmButton.Title = confirmTitle;
			// A null callback makes the button's Activated handler do nothing.
			confirmButton.Activated = (object button, DialogButtonEventArgs buttonEventArgs) => {
				if (confirmCallback != null) {
					confirmCallback ();
				}
			};

			buttons [DialogButtonType.Positive] = confirmButton;

			// When canCancel is false there is no negative button. canCancel is also
			// forwarded to Show.
			if (canCancel) {
				DialogButtonAttributes cancelButton = new DialogButtonAttributes ();
				cancelButton.Title = cancelTitle;
				cancelButton.Activated = (object o, DialogButtonEventArgs e) => {
					if (cancelCallback != null) {
						cancelCallback ();
					}
				};

				buttons [DialogButtonType.Negative] = cancelButton;
			}

			// Goes through the Show overload that takes buttons, with no input fields.
			DialogManager.Show (title, message, buttons, canCancel);
		}

		/// <summary>
		/// These four calls reach the implementation unchanged, and this class adds no behaviour to
		/// them.
		/// </summary>
		public static void Cancel ()
		{
			Implementation.Cancel ();
		}

		public static void Hide ()
		{
			Implementation.Hide ();
		}

		public static void Purge ()
		{
			Implementation.Purge ();
		}

		public static void Redisplay ()
		{
			Implementation.Redisplay ();
		}
	}
}
