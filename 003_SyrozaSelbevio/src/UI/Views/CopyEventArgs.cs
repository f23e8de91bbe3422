/*
 * Carries whether a copy succeeded, in a public field set by the constructor.
 */
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI.Views
{
	public class CopyEventArgs : System.EventArgs
	{
		public bool Success;

		public CopyEventArgs (bool success)
		{
			Success = success;
		}
	}
}
