/*
 * Plain data types for dialogs. They hold a button's title and activation handler, the arguments
 * raised when a button fires, and DialogInfo, which holds the same parameters that
 * DialogManager.Show receives.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.UI
{
	public class DialogButtonAttributes
	{
		public DialogButtonAttributes ()
		{
		}

		public string Title {
			get; set;
		}
		
		/// <summary>
		/// ShowConfirmDialog sets this to a wrapper around the caller's confirm or cancel callback.
		/// </summary>
		public EventHandler<DialogButtonEventArgs> Activated {
			get; set;
		}
	}
	
	public class DialogButtonEventArgs : EventArgs
	{
		/// <summary>
		/// Keeps the number and the field dictionary exactly as passed in.
		/// </summary>
		public DialogButtonEventArgs (int which, IDictionary<string, string> field_data)
		{
			Which = which;
			FieldData = field_data;
		}

		public int Which { get; private set; }

		public IDictionary<string, string> FieldData { get; private set; }
	}

	/// <summary>
	/// Stores the button dictionary and the field list by reference without copying, and either may
	/// be null.
	/// </summary>
	public class DialogInfo
	{
		public DialogInfo (DialogType dialogType, string title, string message, IDictionary<DialogButtonType, DialogButtonAttributes> buttons, IList<DialogInputField> inputFields, bool canCancel)
		{
			Title = title;
			Message = message;
			Buttons = buttons;
			InputFields = inputFields;
			DialogType = dialogType;
			CanCancel = canCancel;
		}

		public string Title { get; private set; }

		public string Message { get; private set; }

		public IDictionary<DialogButtonType, DialogButtonAttributes> Buttons { get; private set; }

		public DialogType DialogType { get; private set; }

		public bool CanCancel { get; private set; }

		public IList<DialogInputField> InputFields { get; private set; }
	}
}
