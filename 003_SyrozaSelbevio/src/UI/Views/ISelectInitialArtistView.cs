/*
 * Keyed artist list that raises a search-pick event and takes station start, start error and
 * loading-text updates.
 */
using System;
using Syroza.Data;

namespace Syroza.Selbevio.UI.Views
{
	public interface ISelectInitialArtistView : IKeyedListItemView, IListView<KeyedListItem>
	{
		event EventHandler<SpotlightArtistSelectedEventArgs> InitialArtistBySearchSelected;
		void SeedWithInitialArtist();
		void StationStarted(ObjectKey artist);
		void ErrorStartingStation();
		void SetStationLoadingText(string loadingText);
	}
}
