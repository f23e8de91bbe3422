using System;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// For views which contain a play button for the current catalog
	/// </summary>
	public interface IPlayableCatalog : IView
	{
		/// <summary>
		/// Raised when the user taps the catalog play button.
		/// </summary>
		event EventHandler PlayActivated;
	}
}
