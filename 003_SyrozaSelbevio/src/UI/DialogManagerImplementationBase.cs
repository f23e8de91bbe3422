/*
 * Contract that a platform dialog backend fills in for DialogManager. Only the full Show and
 * ShowWebAlert signatures exist, so every DialogManager overload comes down to these. TAG gives
 * subclasses a shared log tag.
 */
using System;
using Syroza.Selbevio.Localization;
using Hyena;
using Syroza;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.UI
{
	public abstract class DialogManagerImplementationBase
	{
		protected const string TAG = "DialogManager";

		public abstract DialogInfo CurrentDialogInfo {
			get;
		}
		
		/// <summary>
		/// buttons and inputFields may be null, because DialogManager passes null whenever the
		/// caller omits them.
		/// </summary>
		public abstract void Show (string title, string message, IDictionary<DialogButtonType, DialogButtonAttributes> buttons, IList<DialogInputField> inputFields, bool canCancel);

		public abstract void ShowProgress (string title);

		public abstract void ShowProgress (string title, int progress);

		public abstract void ShowWebAlert (string title, string url, IDictionary<DialogButtonType, DialogButtonAttributes> buttons, bool canCancel);

		/// <summary>
		/// A default value on an abstract method comes from the static type at the call site.
		/// DialogManager always passes isShort explicitly.
		/// </summary>
		public abstract void ShowToast (ToastType type, string message, bool isShort = true);

		public abstract void ShowNotification (string primaryText, string secondaryText, EventHandler actionHandler, EventHandler dismissHandler = null);
		
		public abstract void Cancel ();

		public abstract void Hide ();

		public abstract void Purge ();

		public abstract void Redisplay ();
	}
}
