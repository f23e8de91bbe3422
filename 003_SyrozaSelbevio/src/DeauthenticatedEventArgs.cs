/*
 * Carries why a deauthentication happened and whether it was full.
 */
using System;

namespace Syroza.Selbevio
{
	public class DeauthenticatedEventArgs : EventArgs
	{
		public DeauthenticationReason Reason { get; set; }

		public bool FullDeauth { get; set; }
	}
}
