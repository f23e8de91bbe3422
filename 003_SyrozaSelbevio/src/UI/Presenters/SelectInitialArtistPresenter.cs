/*
 * Runs the first-launch screen where the user picks an artist, station or live stream to start
 * playback. The constructor seeds the view with default items and then requests suggestions from
 * either the station or the artist endpoint, chosen by ShouldShowNewOnboarding. Activating an item
 * resolves it to a source key and hands that key to the player. Playback is then confirmed by
 * polling CheckPlayerState once a second on the main thread until the playing source equals
 * source_loading_key. At that point the view is told and the selection screen is turned off for
 * later sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena;
using Vernacular;
using Syroza;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class SelectInitialArtistPresenter : ListPresenter<KeyedListItem, ISelectInitialArtistView>
    {
        private const string TAG = "SelectInitialArtistPresenter";

        /// <summary>
        /// Key of the source last handed to the player. CheckPlayerState compares it with the
        /// player's current source.
        /// </summary>
        private ObjectKey source_loading_key;
        /// <summary>
        /// Artist passed to the view through StationStarted once playback is confirmed.
        /// </summary>
        private ObjectKey artist_key;
        /// <summary>
        /// The pending one-second poll, or null when none is scheduled.
        /// </summary>
        private ICancelable check_player_state_future = null;

        public SelectInitialArtistPresenter(ISelectInitialArtistView view)
            : base(view)
        {
            View.InitialArtistBySearchSelected += view_InitialArtistBySearchSelected;

            if (Session.ShouldShowInitialArtistSelection) {
                // Indiciate to the view that we have default initial items to show while the webservice
                // request is still being processed.
                view.SeedWithInitialArtist ();

                // Now load the actual list of artists
                Load ();
            }
        }

        public override void Dispose ()
        {
            View.InitialArtistBySearchSelected -= view_InitialArtistBySearchSelected;

            if (check_player_state_future != null) {
                check_player_state_future.Cancel ();
                check_player_state_future = null;
            }

            Session.ConnectionStatusChanged -= ConnectionStatusChanged;

            base.Dispose ();
        }
			
        /// <summary>
        /// Reports a station start failure when the service becomes unreachable, unless the
        /// presenter is already disposed.
        /// </summary>
        private void ConnectionStatusChanged (object sender, ConnectionStatusArgs args)
        {
            if (!Disposed && !Session.IsSelbevioServiceAccessible) {
                View.ErrorStartingStation ();
            }
        }

        /// <summary>
        /// Target of the scheduled poll, which can fire after Dispose. The Disposed check ends the
        /// poll chain there.
        /// </summary>
        private void CallCheckPlayerState ()
        {
            if (!Disposed)
                CheckPlayerState ();
        }

        /// <summary>
        /// Returns true only when the player is playing the expected source. In that case the
        /// pending poll is cancelled and no new one is scheduled. In every other case, including
        /// playback of a different source, it schedules itself again in one second and returns
        /// false, so polling continues until a match or disposal.
        /// </summary>
        public bool CheckPlayerState ()
        {
            if (SelbevioPlayerFrontend.CurrentStatus == PlayerStatus.Playing) {
                if (check_player_state_future != null) {
                    check_player_state_future.Cancel ();
                    check_player_state_future = null;
                }

                if (source_loading_key == SelbevioPlayerFrontend.CurrentSource) {
                    View.StationStarted (artist_key);
                    // now that user has selected a station, do not show this selection page on subsequent app sessions
                    Session.UpdateShowInitialArtistSelection (false);

                    return true;
                }
            }

            check_player_state_future = Future.ScheduleOnce (TimeSpan.FromSeconds (1), CallCheckPlayerState, ThreadAssist.ProxyToMain);
            return false;
        }

        /// <summary>
        /// Both requests ask for the "artistKey" relation. A failed or empty result leaves the
        /// seeded items on screen.
        /// </summary>
        protected override void Load ()
        {
            string relations = "artistKey";

            if (ShouldShowNewOnboarding) {
                SelbevioServices.WebService.GetOnboardingStationSuggestions (delegate (SelbevioResult<ListModel<ObjectModel>> result) {
                    if (result == null || result.Result == null || Disposed)
                        return;

                    if (result.Success)
                        SetListItemFromResult (result);
                }, relations);
            } else {
                SelbevioServices.WebService.GetOnboardingArtistSuggestions (delegate (SelbevioResult<ListModel<ObjectModel>> result) {
                    if (result == null || result.Result == null || Disposed)
                        return;

                    if (result.Success)
                        SetListItemFromResult (result);
                }, relations);
            }
        }

        /// <summary>
        /// Wraps each returned model in a KeyedListItem, keeping the result order.
        /// </summary>
        void SetListItemFromResult (SelbevioResult<ListModel<ObjectModel>> result)
        {
            View.SetListItems (result.Result.Select(station => new KeyedListItem (station)).ToList());
        }

        /// <summary>
        /// Shows an error toast naming the item and tells the view the station could not start.
        /// </summary>
        private void PrintStationLoadingError (KeyedListItem item)
        {
            if (Disposed)
                return;
            
            string toastMessage = Catalog.Format (Catalog.GetString("Sorry, but we can't navigate to a station based on {0}.", "Navigate to station failure, {0} is the name of a source"), item.PrimaryText);
            DialogManager.ShowToast (ToastType.Error, toastMessage, true);

            View.ErrorStartingStation ();
        }

        /// <summary>
        /// A null or empty key is reported as an error. source_loading_key is set before
        /// CheckPlayerState, so the check compares against the new station. If that station is
        /// already playing, the view is told at once and nothing is reloaded. Otherwise loading
        /// text is shown and the key is loaded with index -1, while the poll that CheckPlayerState
        /// scheduled watches for it to start.
        /// </summary>
        private void LoadStation (ObjectKey stationKey, KeyedListItem item)
        {
            if (Disposed) {
                return;
            }

            if (stationKey == null) {
                PrintStationLoadingError (item);
                return;
            }

            source_loading_key = stationKey;  // Used to verify we are done fetching the right source

            if (source_loading_key == ObjectKey.Empty) {
                PrintStationLoadingError (item);
                // Cleared so a later poll compares against no key rather than the empty one.
                source_loading_key = null;
                return;
            }

            if (CheckPlayerState ())
                return;
					
            string text = ShouldShowNewOnboarding ?
				Catalog.Format (Catalog.GetString ("Starting the {0} station.", "{0} is the name of an artist."), item.PrimaryText) :
				Catalog.Format (Catalog.GetString ("Starting a station based on {0}", "{0} is the name of an artist."), item.PrimaryText);
            View.SetStationLoadingText (text);

            SelbevioPlayerFrontend.Load (source_loading_key, -1, true, false);
        }

        /// <summary>
        /// Here the player check runs before source_loading_key is replaced, so it tests the key
        /// requested earlier. The stream is built from item.Key, which the caller also passes as
        /// liveStreamKey.
        /// </summary>
        private void LoadLiveStation (ObjectKey liveStreamKey, KeyedListItem item)
        {
            if (Disposed)
                return;

            if (CheckPlayerState ())
                return;
					
            if (item == null || liveStreamKey == null) {
                PrintStationLoadingError (item);
                return;
            }

            source_loading_key = liveStreamKey; // Used to verify we are done fetching the right source
            string text = Catalog.Format (Catalog.GetString ("Starting {0}.", "{0} is the name of a live station."), item.PrimaryText);

            View.SetStationLoadingText (text);

            LiveRadioStream source = new LiveRadioStream (item.Key);
            if (source != null)
                SelbevioPlayerFrontend.Load (source);
        }

        /// <summary>
        /// A station is loaded by its own key, and artist_key comes from the item's ArtistKey or
        /// else the station's key. A live stream is loaded directly. An artist is fetched so that
        /// its station key can be loaded, and the artist's key becomes artist_key. Each branch
        /// sends the same onboarding metric after starting the load.
        /// </summary>
        protected override void view_ItemActivated (object sender, int index, int section, KeyedListItem item)
        {
            if (Disposed)
                return;

            if (item.IsStation) {
                Session.ObjectModels.Get<Station>(item.Key, delegate (Station station) {
                  
                    // use the station's artist key if present, else station's key is also the artist key
                    artist_key = item.ArtistKey != null ? new ObjectKey(item.ArtistKey) : station.ObjectKey;
                    LoadStation (item.Key, item);
                    SendActionMetrics ("onboarding", item);

                }, ObjectModelLoadBehavior.PreferCache);

            } else if (item.IsLiveRadioStream)
            {
                LoadLiveStation (item.Key, item);
                SendActionMetrics ("onboarding", item);

            } else {

                Session.ObjectModels.Get<Artist>(item.Key, delegate(Artist artist) {

                    artist_key = item.Key;
                    LoadStation (artist.GetStationKey(), item);
                    SendActionMetrics ("onboarding", item);

                }, ObjectModelLoadBehavior.PreferCache);
            }
			
        }

        protected override void view_ItemActionActivated (object sender, int index, int section, KeyedListItem item, Object userData)
        {
            // no context menu handling required
        }

        /// <summary>
        /// Favorites the artist picked from search. The result matters only for logging, and a
        /// failure is just logged.
        /// </summary>
        protected void view_InitialArtistBySearchSelected (object sender, SpotlightArtistSelectedEventArgs eventArgs)
        {
            // upon selection of initial artist in search page, also add + favorite the artist
            List<ObjectKey> artists = new List<ObjectKey> { eventArgs.Artist };
            SelbevioServices.WebService.AddToFavorites (delegate (SelbevioResult<bool> result) {
                if (!Disposed) {
                    bool success = result != null && result.Result;
                    if (!success)
                        Log.Error (TAG, "Unable to favorite the initial artist: {0}", eventArgs.Artist);
                }
            }, artists);
        }

        /// <summary>
        /// Always reports position 0. Skipped when metrics are unavailable or the item has no key.
        /// </summary>
        private void SendActionMetrics (string cardType, KeyedListItem item)
        {
            if (Session.Metrics != null && cardType != null && item.Key != null) {
				
                var trackingDetails = new Dictionary<string, object>() {
					{ "storyType", cardType },
					{ "storyPosition", 0 },  
					{ "objectKey", item.Key }
				};
					
                Session.Metrics.SendSegmentEvent(SegmentIOEventType.SpotlightTap, trackingDetails);					
            }
        }
			
        /// <summary>
        /// False when there is no current user. False selects the artist suggestions and the
        /// "Starting a station based on" wording.
        /// </summary>
        private bool ShouldShowNewOnboarding {
            get { return Session.CurrentUser != null && Session.CurrentUser.CanShowNewOnboardingScreen; }
        }
    }
}
