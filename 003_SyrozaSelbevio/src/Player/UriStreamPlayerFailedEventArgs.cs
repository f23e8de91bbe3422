/*
 * Event data with error type and message strings, both settable and null by default.
 */
using System;
using Syroza.Data;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Player
{
	public class UriStreamPlayerFailedEventArgs : EventArgs
	{
		public string ErrorType { get ; set; }
		public string ErrorMessage { get; set; }
	}
}
