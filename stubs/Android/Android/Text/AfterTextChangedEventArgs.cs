// Stand-in of the Android platform: the arguments of a text view's AfterTextChanged event
// (TextWatcher.afterTextChanged).
using System;

namespace Android.Text {

	public class AfterTextChangedEventArgs : EventArgs {

		public AfterTextChangedEventArgs (IEditable editable)
		{
			Editable = editable;
		}

		public IEditable Editable { get; private set; }
	}
}
