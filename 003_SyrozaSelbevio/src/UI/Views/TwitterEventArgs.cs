using System;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// The access token and secret the user granted when connecting Twitter.
	/// </summary>
	public class TwitterEventArgs : EventArgs
	{
		public string TokenKey { get; set; }
		public string TokenSecret { get; set; }
	}
}
