// Stand-in of the Android platform: the arguments of a text view's TextChanged event
// (TextWatcher.onTextChanged): count characters from start replaced before ones.
using System;
using Java.Lang;

namespace Android.Text {

	public class TextChangedEventArgs : EventArgs {

		public TextChangedEventArgs (ICharSequence text, int start, int before, int after)
		{
			Text = text;
			Start = start;
			BeforeCount = before;
			AfterCount = after;
		}

		public ICharSequence Text { get; private set; }
		public int Start { get; private set; }
		public int BeforeCount { get; private set; }
		public int AfterCount { get; private set; }
	}
}
