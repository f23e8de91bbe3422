/*
 * Defines the view for a recently played tracks list: setting or updating keyed items, holding
 * list state, and raising activation events.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Views
{
	public interface IRecentlyPlayedTracksView : IView, IContextMenuView
	{
		void SetTracks (IList <KeyedListItem> tracks);
		void UpdateTracks (IList <KeyedListItem> tracks);

		ListViewState RecentlyPlayedTracksState { get; set; }

		event EventHandler <KeyedListItemEventArgs> TrackActivated;
		event EventHandler <KeyedListItemEventArgs> TrackActionActivated;
	}
}
