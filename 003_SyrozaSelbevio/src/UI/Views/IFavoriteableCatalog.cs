using System;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// For views which contain a favorite button for the current catalog
	/// </summary>
	public interface IFavoriteableCatalog : IView
	{
		/// <summary>
		/// Raised when the user taps the favorite button; the view does not change its own status.
		/// </summary>
		event EventHandler FavoriteActivated;

		/// <summary>
		/// The presenter sets the displayed state, typically after the favorite request returns.
		/// </summary>
		void SetFavoriteStatus(bool isFavorited);
	}
}
