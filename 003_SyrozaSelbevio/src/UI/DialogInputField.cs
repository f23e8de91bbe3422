using System;

namespace Syroza.Selbevio.UI
{
	/// <summary>
	/// A text field shown in a dialog. The entered text comes back in
	/// DialogButtonEventArgs.FieldData under Name; Value is the text it starts with.
	/// </summary>
	public class DialogInputField
	{
		public string Name {
			get; set;
		}

		public string Hint {
			get; set;
		}

		public string Value {
			get; set;
		}
	}
}
