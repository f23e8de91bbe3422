// Stand-in of the Android platform: the arguments of a dialog button or list item click.
using System;

namespace Android.Content {

	public class DialogClickEventArgs : EventArgs {

		public DialogClickEventArgs (int which)
		{
			Which = which;
		}

		public int Which { get; private set; }
	}
}
