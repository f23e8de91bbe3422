/*
 * Fetches a station's live-radio stream history from the web service and shows its tracks as keyed
 * list items in a carousel view. The constructor starts the request, then wires the view's events
 * and, when a user is signed in, the user's collection-change event; Dispose detaches the same
 * handlers. When the history arrives, the list is kept in RecentlyPlayedTracks. That list is later
 * used both to rebuild the items when the collection changes and to map an activated item's key
 * back to its Track.
 */
using System;
using System.Linq;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    /// <summary>
    /// Provides presentation logic for the RecentlyPlayedTracksView.
    /// Loads the stream history of the given station and adds its tracks to the view.
    /// </summary>
    public class RecentlyPlayedTracksPresenter : Presenter<ICarouselTracksView>
    {
        private const string TAG = "RecentlyPlayedTracksPresenter";

        /// <summary>
        /// Gets or sets the list model holding the all the recently played tracks.
        /// </summary>
        private ListModel<Track> RecentlyPlayedTracks {
            get;
            set;
        }

        private TypedObjectKey TypedKey {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the RecentlyPlayedTracksPresenter class.
        /// </summary>
        /// <param name="view">The view to present recently played tracks for.</param>
        /// <param name="type">Type of the station.</param>
        /// <param name="key">Source key of the station for which to load recently played tracks.</param>
        public RecentlyPlayedTracksPresenter(ICarouselTracksView view, string type, string key)
            : base(view)
        {
            this.TypedKey = new TypedObjectKey { Type = type, Key = key } ;
            // Load only starts the request; results arrive later through OnLiveRadioHistoryLoaded,
            // which checks Disposed before touching the view.
            Load();

            View.TrackActivated += view_TrackActivated;
            View.TrackActionActivated += view_TrackActionActivated;

            // The collection subscription is made only when a user is signed in; Dispose repeats
            // the same check when detaching.
            if (Session.CurrentUser != null)
            {
                Session.CurrentUser.Collection.CollectionChanged += OnCollectionChanged;
            }
        }

        /// <summary>
        /// Loads the carousel of recent tracks
        /// </summary>
        private void Load()
        {
            SelbevioServices.WebService.GetLiveRadioStreamHistory (OnLiveRadioHistoryLoaded, TypedKey.Key);
        }

        /// <summary>
        /// Releases resources used by this presenter.
        /// </summary>
        public override void Dispose()
        {
            View.TrackActivated -= view_TrackActivated;
            View.TrackActionActivated -= view_TrackActionActivated;

            if (Session.CurrentUser != null)
            {
                Session.CurrentUser.Collection.CollectionChanged -= OnCollectionChanged;
            }

            base.Dispose();
        }

        private void OnCollectionChanged(object sender, CollectionEventArgs e)
        {
            // Rebuilds every item instead of patching one, so derived fields such as BadgeState
            // are recomputed after the collection changes; before the history has loaded there is
            // nothing to rebuild.
            if (RecentlyPlayedTracks != null)
            {                
                View.UpdateTracks(RecentlyPlayedTracks.Select((track) => CreateKeyedListItem(track)).ToList());
            }
        }

        private void OnLiveRadioHistoryLoaded(SelbevioResult<ListModel<Track>> result)
        {
            if (Disposed)
            {
                return;
            }

            // A failed response, or one with a null result, leaves any earlier list in place and
            // skips SetTracks, but the state below is still updated.
            if (result != null && result.Success &&
                result.Result != null)
            {
                    RecentlyPlayedTracks = result.Result;
                    View.SetTracks(RecentlyPlayedTracks.Select((track) => CreateKeyedListItem(track)).ToList());
            }
            // Runs on success and failure alike, so the view leaves its loading state whenever a
            // response arrives.
            View.RecentlyPlayedTracksState = GetState();
        }

        private KeyedListItem CreateKeyedListItem(Track track)
        {
            // A null track still yields a placeholder item, so the item count matches the track
            // list.
            if (track == null)
            {
                return KeyedListItem.Empty;
            }

            return new KeyedListItem(null)
            {
                IconUri = track.IconUri,
                PrimaryText = track.GetPrimaryText(),
                SecondaryText = track.AlbumArtistName,
                TertiaryText = track.DurationString,
                Key = track.ObjectKey,
                BadgeState = track.GetBadgeState(null),
                ArtistKey = track.ArtistKey,
                IsStation = false
            };
        }

        /// <summary>
        /// Maps the list contents to a view state: null gives Error, zero tracks gives Empty, and
        /// any tracks give Loaded.
        /// </summary>
        private ListViewState GetState()
        {
            if (RecentlyPlayedTracks == null)
            {
                return ListViewState.Error;
            }
            if (RecentlyPlayedTracks.Count == 0)
            {
                return ListViewState.Empty;
            }
            if (RecentlyPlayedTracks.Count > 0)
            {
                return ListViewState.Loaded;
            }
            return ListViewState.Loading;
        }

        #region Load UI Handlers

        private void view_TrackActivated(object sender, KeyedListItemEventArgs args)
        {
            // The item's key is matched against Track.ObjectKey; an unknown key or a history that
            // has not loaded makes the handler do nothing.
            var track = GetTrack(args.Item.Key);
            if (track == null)
            {
                return;
            }

            NavigationManager.Navigate(track);
        }

        private void view_TrackActionActivated(object sender, KeyedListItemEventArgs args)
        {
            var track = GetTrack(args.Item.Key);
            if (track == null)
            {
                return;
            }

            View.ShowTrackMenu(track, -1, null);
        }

        private Track GetTrack(string key)
        {
            if (RecentlyPlayedTracks == null)
            {
                return null;
            }

            // Null entries are skipped, and when keys are duplicated the first matching track
            // wins.
            return RecentlyPlayedTracks.FirstOrDefault(t => t != null && t.ObjectKey == key);
        }

        #endregion // Load UI Handlers
    }
}
