/*
 * Event data carrying whether the action bar should be shown.
 */
using System;

namespace Selbevio.Android.UI.ActionBar
{
	public class ShowActionBarArgs : EventArgs
	{
		public ShowActionBarArgs(bool show)
		{
			this.Show = show;
		}

		public bool Show { get; private set; }
	}
}
