/*
 * Declares the player's list. It shows the now-playing source with its playback keys and tracks,
 * the queued sources and a selected station. It reports source, track, station, autoplay and
 * metadata actions through events with two object arguments.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	public interface IPlayerListView : IListView<ObjectModel>, IContextMenuView, IHeaderedView
	{
		event Action<object, object> SourceActionActivated;
		event Action<object, object> TrackActionActivated;
		event Action<object, object> TrackActivated;
		event Action<object, object> StationOptionActivated;
		event Action<object, object> AutoPlayToggleActivated;
		event Action<object, object> MetadataActivated;
		event Action<object, object> MetadataActionActivated;

		void SetNowPlayingSections(Source nowPlayingSource, List<PlaybackKey> nowPlayingKeys, ListModel<Track> nowPlayingTracks, ListModel<Source> queuedSources, Station selectedStation, bool resetting);

		/// <summary>
		/// Both Try methods report their outcome through a bool result the caller can check.
		/// </summary>
		bool TryReplaceQueueWith(ListModel<Source> queue);
		bool TryReloadAdapter();
		void SetSource(Source nowPlayingSource);

		void SetDisplayArtists(bool displayArtists);

		/// <summary>
		/// Temporarily hide the 'Source Header' that displays 'Playing Now' above the player list.
		/// </summary>
		void SetShowHeader(bool show);

        void SetIsAutoPlayOn(bool autoPlay);
    }
}
