using System;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// For views which contain a share button for the current catalog
	/// </summary>
	public interface IShareableCatalog : IView
	{
		/// <summary>
		/// Raised when the user taps the catalog share button.
		/// </summary>
		event EventHandler ShareActivated;
	}
}
