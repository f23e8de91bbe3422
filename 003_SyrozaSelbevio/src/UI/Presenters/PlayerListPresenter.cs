/*
 * Keeps a player list view in step with the playback frontend: it shows the current source's
 * tracks, a server-delivered queue fetched in pages, and an optional radio station, and turns view
 * events into frontend calls or menus. Load reads the frontend's source, playback keys, queue,
 * station and offline-only flag, compares them with the saved_* snapshot of what was last shown,
 * and then either rebuilds everything through SetNowPlayingSections and AppendNowPlayingSections
 * or only asks the saved paging queue for more. Results from asynchronous track loading and queue
 * paging are applied only while that snapshot still matches. GetState turns the track and queue
 * models into the view's loading, error, empty or loaded state. Static frontend and session events
 * are hooked in the constructor and must be unhooked in Dispose, because a static event keeps its
 * subscriber reachable.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using System.Linq;
using Syroza.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Vernacular;
using Hyena;
using Syroza.Selbevio.Util;
using System.ComponentModel;
using AlertDialog = Android.App.AlertDialog;

namespace Syroza.Selbevio.UI.Presenters
{
	public class PlayerListPresenter : AggregateListPresenter<ObjectModel, IPlayerListView>
    {
		private const string TAG = "PlayerListPresenter";

        #region Saved State Variables
        /// <summary>
        /// Snapshot of what was last pushed to the view. Load compares these fields with the
        /// frontend's live values to choose between a full rebuild and an incremental queue page
        /// load.
        /// </summary>
        private bool saved_offline_only;
        private List<PlaybackKey> saved_keys;
        private ListModel<Track> saved_tracks;
        private PagingListModel<Source> saved_queue;
        private Station saved_station;
        private Source saved_source; 
        /// <summary>
        /// Set when the frontend reports an unknown live stream state and cleared on the next
        /// player state change; while set, track taps show an error toast instead of a menu.
        /// </summary>
        private bool in_unknown_state;
        #endregion
        
        /// <summary>
        /// Minimum number of items the user's collection needs before the collection station is
        /// offered in the station menu.
        /// </summary>
        private const int MIN_COLLECTION_STATION_COUNT = 25;
        
        /// <summary>
        /// When true, player state changes first try cheap updates (adapter reload or single-item
        /// queue removal) before falling back to a full Load.
        /// </summary>
        private readonly bool can_replace_queue_only;
        
		public PlayerListPresenter(IPlayerListView view, bool canReplaceQueueOnly = false) : base(view)
        {
			// These handlers are on static events, so Dispose must remove every one of them or the
			// presenter outlives its view.
			SelbevioPlayerFrontend.PlayerStateDataChanged += SelbevioPlayerFrontend_PlayerStateDataChanged;
			SelbevioPlayerFrontend.EncounteredUnknownLiveStreamState += OnEncounteredUnknownLiveStreamState;
			Session.ConnectionStatusChanged += session_ConnectionStatusChanged;

            view.StationOptionActivated += view_StationOptionActivated;
            view.StationOptionSelected += view_StationOptionSelected;
            view.SourceActionActivated += view_SourceActionActivated;
            view.TrackActionActivated += view_TrackActionActivated;
            view.TrackActivated += view_TrackActivated;
            view.AutoPlayToggleActivated += view_AutoPlayToggleActivated;

            SetEmptyText();

            // A view that is not an IPlayerView only shows the list, so it gets a fixed "Queue"
            // title.
            if(!(view is IPlayerView))
                view.HeaderView.Title = Catalog.GetString("Queue");


            can_replace_queue_only = canReplaceQueueOnly;
            
            // Load runs last so every handler and the empty text are in place before the first
            // results arrive.
            Load();
        }

        /// <summary>
        /// Holds the Loaded handler attached to the current track model so it can be detached when
        /// the track model is replaced or the presenter is disposed.
        /// </summary>
        private EventHandler<ModelLoadedEventArgs> tracks_Loaded;
        /// <summary>
        /// Changed only in the tablet path of the player state handler, after the adapter reloads
        /// for a new selected item.
        /// </summary>
        private PlaybackKey current_playback_key;
        
        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old source to the new one.
        /// Setting the same source again removes the handler before adding it, so the handler
        /// is never added twice.
        /// </summary>
        protected Source SavedSource
        {
			private set
            {
            	if(saved_source != null) {
					saved_source.PropertyChanged -= source_PropertyChanged;
                }
				saved_source = value;
				if(saved_source != null) {
					saved_source.PropertyChanged += source_PropertyChanged;
                }
            }
			get { return saved_source; }
        }

        protected override bool SupportsScrollLoad
        {
            get { return true; }
        }
        

        #region Public Methods

        public override void Dispose()
        {
            if (SavedSource != null)
                SavedSource.PropertyChanged -= source_PropertyChanged;
            UnhookSourceLoadEventHandler();

			SelbevioPlayerFrontend.PlayerStateDataChanged -= SelbevioPlayerFrontend_PlayerStateDataChanged;
			SelbevioPlayerFrontend.EncounteredUnknownLiveStreamState -= OnEncounteredUnknownLiveStreamState;
			Session.ConnectionStatusChanged -= session_ConnectionStatusChanged;

            View.StationOptionActivated -= view_StationOptionActivated;
            View.StationOptionSelected -= view_StationOptionSelected;
            View.SourceActionActivated -= view_SourceActionActivated;
            View.TrackActionActivated -= view_TrackActionActivated;
            View.TrackActivated -= view_TrackActivated;
            View.AutoPlayToggleActivated -= view_AutoPlayToggleActivated;
            
            base.Dispose();
        }

        #endregion

        #region Internal Methods

        private void SetEmptyText()
        {
            var user = Session.CurrentUser;
            if (user != null)
            {
				string primaryText, secondaryText;
				SelbevioCatalog.GetQueueEmptyText(user.Name, true, user.LanguageGender, out primaryText, out secondaryText);
                View.SetEmptyText(primaryText, secondaryText);
            }
        }

        /// <summary>
        /// Scroll loads pass a non-negative index, which makes Load take the incremental queue path
        /// while nothing else has changed; other load types go to the base class.
        /// </summary>
        protected override void view_LoadActivated (object sender, ListLoadType type, int index)
        {
            switch(type)
            {
                case ListLoadType.ScrollLoad:
                    if(SupportsScrollLoad && Session.IsSelbevioServiceAccessible)
                    {
                        var loadIndex = saved_queue == null ? 0 : saved_queue.LastLoadedIndex;
                        View.ShowScrollLoadingIndicator = true;
						// The count before loading is captured so the callback can tell whether
						// the page added anything. For example, 20 entries before and 20 after
						// means the queue is exhausted, so further scroll loading is disabled.
						int oldCount = (saved_queue == null) ? 0 : saved_queue.Count;
						Load(() => { if(Disposed) { return; }
									 View.ShowScrollLoadingIndicator = false;
									 if(saved_queue == null || oldCount == saved_queue.Count) {
										 View.SetScrollLoadIndicatorEnabled(false);
									 }
									}, loadIndex, 10, true);
                    }
                    break;
                default:
                    base.view_LoadActivated (sender, type, index);
                    break;
            }
        }

        /// <summary>
        /// Index -1 forces the full rebuild path in the overload below; the empty callback keeps
        /// the callback non-null for its callers.
        /// </summary>
        protected override void Load()
        {
			Load(() => {});
        }

        /// <summary>
        /// A negative index, a changed source, a changed offline-only flag, or a saved queue that
        /// no longer matches the server queue all lead to a full rebuild. Otherwise only the next
        /// queue page is requested.
        /// </summary>
        private void Load(Action callback, int index = -1, int count = 10, bool resetting = true) {
			if(Disposed) {
                return;
            }
            
            var isSignedIn = Session.IsSelbevioServiceAccessible;

            var currentSource = SelbevioPlayerFrontend.CurrentSource;
            List<PlaybackKey> currentPlaybackKeys = SelbevioPlayerFrontend.PlaybackKeys;
            // Don't touch the queue or the station if we're not authenticated
            List<ObjectKey> currentQueue = isSignedIn ? SelbevioPlayerFrontend.Queue : null;
			Station currentStation = isSignedIn ? SelbevioPlayerFrontend.Station : null;
			// Signed-out users are always treated as offline-only, which limits the track list to
			// streamable keys below.
			bool currentOfflineOnly = !isSignedIn || SelbevioPlayerFrontend.OfflineOnly;
            
            
            // The saved queue matches when both are empty or null, or when every saved entry
            // equals the server entry at the same position. For example, saved [A,B] against
            // server [A,B,C] matches, since only new items were appended; against [A,C,D] it does
            // not. A saved queue longer than the server queue never matches unless both are empty.
            bool queueContentsEqual = (currentQueue == null || currentQueue.Count == 0) && (saved_queue == null || saved_queue.Count == 0);
            if(currentQueue != null && saved_queue != null && saved_queue.Count <= currentQueue.Count) {
                queueContentsEqual = true;
                for(int i = 0; i < saved_queue.Count; i++) {
                    var queueKey = saved_queue[i] == null ? null : saved_queue[i].ObjectKey;
                    var currentKey = currentQueue[i];
                    if((queueKey == null && currentKey != null) || (queueKey != currentKey)) {
                        queueContentsEqual = false;
						break;
                    }
                }
            }
            
            
            var isSameObjects = currentSource == SavedSource;
            var isSameOfflineOnly = currentOfflineOnly == saved_offline_only;
			if(index < 0 || (!queueContentsEqual && saved_queue != null) || !isSameObjects || !isSameOfflineOnly) {
				List<PlaybackKey> tracksPlaybackKeys = null;
				ListModel<Track> tracks = null;

                // With no current source, tracks and their keys stay null, so no track section is
                // built.
                if(currentSource == null)  {
                } else if(currentPlaybackKeys != null && saved_keys != null &&	
					 currentPlaybackKeys.SequenceEqual(saved_keys) && saved_offline_only == currentOfflineOnly) {
					tracksPlaybackKeys = saved_keys;
                    tracks = saved_tracks;
                } else {
                    // In offline-only mode, only keys whose CanStream is true are kept, and the
                    // track models are requested in the same order as those keys. This keeps index
                    // i of the keys aligned with index i of the tracks.
                    tracksPlaybackKeys = currentOfflineOnly ? currentPlaybackKeys.Where(key => key.CanStream).ToList() : currentPlaybackKeys ;
                    tracks = Session.ObjectModels.Get<Track>(tracksPlaybackKeys.Select(key => key.ObjectKey), null, ObjectModelLoadBehavior.PreferCache);
                }
				// A queue that still matches the server is kept, so pages already loaded are not
				// fetched again.
				PagingListModel<Source> queue =  queueContentsEqual ? saved_queue : null;

				// if we don't have a queue in memory, and there's no source, and we have a server delivered queue
				if(currentSource == null && queue == null && currentQueue != null) {
					// The new paging model pulls keys through FetchQueueSlice and reports each
					// page to OnQueuePageLoaded, which appends the sections again.
					queue = new PagingListModel<Source>(morePage => OnQueuePageLoaded(morePage), count, FetchQueueSlice, null);
					queue.LoadMore(0, null);
				}

				Station station = null;
				// but if we have a server delivered queue, we might as well display a station (if nothing is in the queue)
                if(currentQueue == null || currentQueue.Count == 0 || (queue != null && queue.Count == currentQueue.Count)) {
					station = currentStation;
				}

				// This must run before the view calls below, because it replaces the saved
				// snapshot that AppendNowPlayingSections and later async callbacks compare
				// against.
				SetNowPlayingSections(currentSource, currentOfflineOnly, tracksPlaybackKeys, tracks, queue, station, callback);
				
				View.SetSource(currentSource);
				View.SetDisplayArtists(currentSource != null && currentSource.GetDisplayArtists());
				View.SetShowHeader(ShouldShowHeader(currentSource));

				AppendNowPlayingSections(station, callback, resetting);
            } else {
				// With no server queue there is nothing to page, so the caller is told at once
				// that loading is finished.
				if(currentQueue == null) {
					callback();
					return;
				}
				if(saved_queue == null) {
					// Built lazily here when earlier loads had none, sized from the requested
					// index plus count.
					saved_queue = new PagingListModel<Source>(morePage => OnQueuePageLoaded(morePage), index+count, FetchQueueSlice, null);
				}

				// Skipping the request while a page is in flight prevents overlapping fetches; in
				// that case the callback is not called.
				if(!saved_queue.IsLoading) {
					saved_queue.LoadMore(0, b => callback());
				}
            }
        }

		/// <summary>
		/// Supplies queue keys to the paging model. A first request that is larger than the whole
		/// queue returns the server list itself. Otherwise the range is clamped to the end of the
		/// queue: with 25 keys, position 20 and count 10 returns keys 20 to 24, while position 30
		/// returns null.
		/// </summary>
		IEnumerable<ObjectKey> FetchQueueSlice(int position, int count) {
			var queueRef = Session.IsSelbevioServiceAccessible ? SelbevioPlayerFrontend.Queue : null;
			if(queueRef == null) {
				return null;
			}
			var queueCount = queueRef.Count;
			if(position == 0 && queueRef.Count < count) {
				return queueRef;
			}

			var diff = queueCount - position;
			if(diff < 0) {
				return null;
			}

			var actual_count = Math.Min(queueCount - position, count);
			return queueRef.GetRange(position, actual_count);
		}

		/// <summary>
		/// A saved queue of null is compared as -1 so it never counts as up to date. This means the
		/// station is appended only after the final page has brought the saved queue to the server
		/// count.
		/// </summary>
		void OnQueuePageLoaded(bool hasMorePages) {
			if(Disposed) { return; }

			var currentQueue = SelbevioPlayerFrontend.Queue ?? new List<ObjectKey>();
			var queueIsUpToDate = currentQueue.Count == ((saved_queue == null) ? -1 : saved_queue.Count);

			Station station = Session.IsSelbevioServiceAccessible && queueIsUpToDate ? SelbevioPlayerFrontend.Station : null;
			AppendNowPlayingSections(station, null, false);
		}
        
        /// <summary>
        /// A Station source supplies no track rows of its own, so its track list is hidden.
        /// </summary>
        private ListModel<Track> DisplayTracks
        {
			get {
                return this.SavedSource is Station ? null : saved_tracks;
            }
        }
        
        private void SetNowPlayingSections(Source currentSource, bool currentOfflineOnly, List<PlaybackKey> currentPlaybackKeys, ListModel<Track> currentTracks, PagingListModel<Source> currentQueue, Station currentStation, Action callback) {
            // Detaching must happen before saved_tracks is replaced, because
            // UnhookSourceLoadEventHandler detaches from whatever saved_tracks currently holds.
            UnhookSourceLoadEventHandler();

            this.SavedSource = currentSource;
            this.saved_offline_only = currentOfflineOnly;
            this.saved_keys = currentPlaybackKeys;
            this.saved_tracks = currentTracks;
            this.saved_queue = currentQueue;
            this.saved_station = currentStation;
			// The closure captures this call's source, offline flag and queue, so a later Load
			// that replaces the snapshot makes its results be ignored.
			Action tracks_load_complete = () => {
                // There were no errors, and the playback keys may have changed during the asynchronous
                // track loading, so now we record the new playback keys and track models.

                // If the view has changed, do absolutely nothing with async results.
                if(Disposed || ViewChanged(currentSource, currentOfflineOnly, currentQueue)) {
                    return;
                }
                if(!Session.IsAuthenticated) {
                    return;
                }
                var resultState = GetState(saved_tracks, saved_queue);
                if(resultState == ListViewState.Loaded) {
                    if(saved_tracks != null) {
                        // filter out null values in the track list
                        var validTracks = new ListModel<Track>();
                        var validKeys = new List<PlaybackKey>();
                        // Null tracks are dropped together with the key at the same index, so the
                        // keys stay aligned with the rows. For example, tracks [T1,null,T3] and
                        // keys [k1,k2,k3] become [T1,T3] and [k1,k3]. view_ItemActivated depends
                        // on this alignment.
                        for(int i = 0; i < saved_tracks.Count; i++) {
                            if(saved_tracks[i] != null) {
                                validTracks.Add(saved_tracks[i]);
                                validKeys.Add(saved_keys[i]);
                            }
                        }
                        validTracks.DoneLoading(true);

                        saved_tracks = validTracks;
                        saved_keys = validKeys;
                    }
                    
                
                    SetNowPlayingSectionsOnView(true);
                }
                // The callback runs once the state is settled as loaded, empty or error. It is
                // then cleared, so this closure calls it at most once.
                if(resultState != ListViewState.Loading) {
                    if(callback != null) {
                        callback();
                        callback = null;
                    }
                }
                View.State = resultState;
            };
            if(currentTracks != null) {
				// The handler removes itself on the first Loaded event, so completion is handled
				// only once for each track model.
				tracks_Loaded = (sender, args) => { 
                    currentTracks.Loaded -= tracks_Loaded; 
                    tracks_load_complete();
                };
                currentTracks.Loaded += tracks_Loaded;
            }
            // This sets an initial state right away; the final state comes from the Loaded handler
            // or from AppendNowPlayingSections.
            View.State = GetState(currentTracks, currentQueue);
        }
        
        
        private void SetNowPlayingSectionsOnView(bool resetting) 
        {
            var displayQueue = saved_queue;
            // A queue that has errors or is not fully inflated is left out of the view for now,
            // but it is kept in saved_queue so paging can continue.
            if (displayQueue != null && (displayQueue.HasErrors || !displayQueue.IsFullyInflated))
            {
                displayQueue = null;
            }

            // Unlike the queue, a station with errors or with tracks that are not ready is cleared
            // from saved_station itself, so it stays hidden until a later load supplies it again.
            if (saved_station != null)
            {
                if (saved_station.HasErrors)
                {
                    saved_station = null;
                }
                else if (saved_station.HasLoadedTracks)
                {
                    if (saved_station.Tracks.HasErrors || !saved_station.Tracks.IsFullyInflated)
                    {
                        saved_station = null;
                    }
                }
                else if (saved_station.HasTracks && !saved_station.Tracks.IsLoaded)
                {
                    saved_station = null;
                }
            }

            View.SetNowPlayingSections(SavedSource, saved_keys, DisplayTracks, displayQueue, saved_station, resetting);
        }
        
        
		private void source_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (Disposed) {
                return;
            }
            // Only changes to collection, sync and offline flags re-push the source, and only
            // after the source has loaded, so the header's state indicators stay current.
            switch(e.PropertyName) {
                case "IsInCollection":
                case "IsSyncing":
                case "IsSetAvailableOffline":
                case "IsOfflinePlayable":
                    if(SavedSource != null && SavedSource.IsLoaded) {
                        View.SetSource(SavedSource);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Prefers the source itself when it is a named Station, then the separately saved station
        /// if it has a name; it returns null when neither has a name.
        /// </summary>
        private Station SavedStation
        {
            get
            {
                Station savedStation = null;
                if (this.SavedSource is Station && !string.IsNullOrEmpty(SavedSource.Name)) {
                    savedStation = this.SavedSource as Station;
                } else if (saved_station != null && !string.IsNullOrEmpty(saved_station.Name)) {
                    savedStation = saved_station;
                }
                return savedStation;
            }
        }
        
        private void AppendNowPlayingSections(Station currentStation, Action callback, bool resetting = false) {
            // The station is stored before the guard, so it is recorded even when the method
            // returns early.
            this.saved_station = currentStation;
            
            var currentSource = this.SavedSource;
            var currentOfflineOnly = this.saved_offline_only;
            var currentQueueObjectKeys = this.saved_queue;
            
            if (Disposed || ViewChanged(currentSource, currentOfflineOnly, currentQueueObjectKeys)) {
                return;
            }
            
            SetNowPlayingSectionsOnView(resetting);
            
            View.SetIsAutoPlayOn(SelbevioPlayerFrontend.AutoPlay);
            
            if(callback != null) {
                callback();
            }
            // The state is set after the callback runs, so it reflects the models as they are once
            // the caller's work is done.
            View.State = GetState(saved_tracks, currentQueueObjectKeys);
        }

        private void UnhookSourceLoadEventHandler() {
            // Both must be present; tracks_Loaded is cleared so a second call, such as from
            // Dispose, does nothing.
            if(saved_tracks != null && tracks_Loaded != null) {
                saved_tracks.Loaded -= tracks_Loaded;
                tracks_Loaded = null;
            }
        }
        
        private ListViewState GetState(ListModel<Track> tracks, ListModel<Source> queue) {
			// A live radio stream has no track or queue models to wait for, so the list always
			// reports loaded while one plays.
			if(SelbevioPlayerFrontend.CurrentSource is LiveRadioStream) {
				return ListViewState.Loaded;
			}

			// Tracks are checked before the queue, and loading is checked before errors. Row
			// counts are then summed: no tracks with a 3-entry queue gives Loaded, while two empty
			// or null models give Empty.
			var count = 0;
            if (tracks != null)
            {
                if (tracks.IsLoading)
                    return ListViewState.Loading;
				if (tracks.HasErrors) {
					Log.Info(TAG, "Tracks have errors");
                    return ListViewState.Error;
				}
                count += tracks.Count;
            }
            if (queue != null)
            {
                if (queue.IsLoading)
                    return ListViewState.Loading;
				if (queue.HasErrors) {
					Log.Info(TAG, "Queue has errors");
                    return ListViewState.Error;
				}
                 count += queue.Count;
            }
            return (count > 0) ? ListViewState.Loaded : ListViewState.Empty;
        }
        #endregion

        #region Events
        /// <summary>
        /// A change in connection status can change both the signed-in user and queue access, so
        /// the empty text and the whole list are refreshed.
        /// </summary>
        private void session_ConnectionStatusChanged(object sender, ConnectionStatusArgs e)
        {            
            SetEmptyText();
            Load();
        }

        private void SelbevioPlayerFrontend_PlayerStateDataChanged(object sender, EventArgs e)
        {
            // Clear the bool first.
            in_unknown_state = false;
            
            // For tablets, when the playback queue has a new item appended to it instead of the 
            // existing queue being replaced (unless UpdateQueueForTablet needs a hard reset),
            // we can just remove the previously selected item instead of completely reloading everything.
            if (!can_replace_queue_only) {
                Load();
            } else {
                if(!Disposed && View != null) {
                    View.SetIsAutoPlayOn(SelbevioPlayerFrontend.AutoPlay);
                }
            
                var isSignedIn = Session.IsSelbevioServiceAccessible;
            
                var currentSource = SelbevioPlayerFrontend.CurrentSource;
                List<PlaybackKey> currentPlaybackKeys = SelbevioPlayerFrontend.PlaybackKeys;
                // Don't touch the queue or the station if we're not authenticated
                List<ObjectKey> currentQueue = isSignedIn ? SelbevioPlayerFrontend.Queue : null;
                Station currentStation = isSignedIn ? SelbevioPlayerFrontend.Station : null;
                bool currentOfflineOnly = !isSignedIn || SelbevioPlayerFrontend.OfflineOnly;
                var currentPlaybackKey = SelbevioPlayerFrontend.CurrentPlaybackKey;

                var anyPlayerDataChanged = PlayerListPresenterExtensions.AnyPlayerDataChanged(saved_source, currentSource, saved_offline_only, currentOfflineOnly, 
                        saved_keys, currentPlaybackKeys, saved_queue, currentQueue, saved_station, currentStation);
                // When no player data changed but the selected key did, only the adapter is
                // reloaded. Whether or not TryReloadAdapter succeeds, the handler returns here;
                // current_playback_key is updated only on success.
                if (!anyPlayerDataChanged && current_playback_key != currentPlaybackKey) {
                    // If the queue and all the relevant playback model data was not changed, and only the selected item has changed, 
                    // then we should only update the selected view.
                    // If this can't be done, then we'll fall through to the full reload, because something's gone wrong.
					if(!Disposed && View != null && View.TryReloadAdapter()) {
                        current_playback_key = currentPlaybackKey;
                    }
					return;
                }
            
                var queueContentsAreEquivalent = PlayerListPresenterExtensions.CanReuseQueue(saved_source, currentSource, saved_offline_only, currentOfflineOnly, saved_keys, currentPlaybackKeys, saved_queue, currentQueue, saved_station, currentStation);
                var canReplaceQueue = queueContentsAreEquivalent;
                if (queueContentsAreEquivalent) 
                {
                    // Only the first reported difference is applied: that entry is removed from
                    // the saved queue at its offset, and the view is asked to show the shortened
                    // queue.
                    var diff = PlayerListPresenterExtensions.RetrieveQueueDifferences(saved_queue, currentQueue)[0];
                    try
                    {
                        saved_queue.RemoveAt(diff.off);
                        // The &= makes canReplaceQueue false when the view cannot take the new
                        // queue, which sends the code to the full Load below.
                        if((canReplaceQueue  &= View.TryReplaceQueueWith(saved_queue))) {
                        }
                    }
                    catch(ArgumentOutOfRangeException ex)
                    {
                        // An offset outside the saved queue also ends in a full reload rather than
                        // a partial update.
                        canReplaceQueue = false;
                        Log.Warning(TAG, ex, "Asked to remove index {0}, but was out of range of the saved queue.", diff.off);
                    }
                }
            
                if (!canReplaceQueue) {
                    Load();
                }
            }
        }

        private void OnEncounteredUnknownLiveStreamState(object sender, UnknownLiveStreamArgs args) {
            in_unknown_state = true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Headers are shown for any source except a single Track, and never when there is no
        /// source.
        /// </summary>
        private bool ShouldShowHeader(Source source) {
            return source != null && !(source is Track);
        }

        /// <summary>
        /// Returns true when any of source, offline flag or queue model differs from the saved
        /// snapshot. Queue models are compared by reference, not by contents.
        /// </summary>
        private bool ViewChanged(Source currentSource, bool currentOfflineOnly, ListModel<Source> currentQueue) {
            var isSameSource = (currentSource == SavedSource);
            var isSameOfflineOnly = (currentOfflineOnly == saved_offline_only);
            var isSameQueue = currentQueue == saved_queue;
            
            return !isSameSource || !isSameOfflineOnly || !isSameQueue;
        }
        #endregion

        #region Event Handlers
        private void ShowStationMenu(object userData) {
            // A SortedDictionary orders the menu by StationOptions value, not by the order of the
            // Add calls below.
            var options = new SortedDictionary<StationOptions,string>();
            var currentUser = Session.CurrentUser;
			var currentTrack = SelbevioPlayerFrontend.CurrentTrack;
			var currentStation = SelbevioPlayerFrontend.Station;
            // The collection station is offered only when the collection holds at least
            // MIN_COLLECTION_STATION_COUNT (25) items.
            if(currentUser.Collection.ToList().Count >= MIN_COLLECTION_STATION_COUNT) {
                options.Add(StationOptions.Collection, Catalog.GetString("Your Collection Station", "The title of the user's collection radio station"));
            }
            options.Add(StationOptions.HeavyRotation, Catalog.GetString("Top Albums Station", "The title of the user's top albums radio station"));
            if (currentTrack != null) {
		        options.Add(StationOptions.CurrentlyPlayingArtist, Catalog.Format(Catalog.GetString("{0} Station", "The title of an artist's radio station. {0} is the name of the artist."), SelbevioPlayerFrontend.CurrentTrack.ArtistName));
            }
            if (Session.SupportsPersonalizedRadio) {
                options.Add(StationOptions.TasteProfile, Catalog.GetString("Personalized Station"));
            }
            if (currentTrack != null && currentTrack.HasRadio) {
                options.Add(StationOptions.CurrentlyPlayingTrack, string.Format(Catalog.GetString("{0} Station", "The title of a track's radio station. {0} is the name of the track."), currentTrack.Name));
            }
            // "Turn Station Off" appears only while the frontend's station has a non-empty name.
            if (!String.IsNullOrEmpty(currentStation.Name)) {
                options.Add(StationOptions.Off, Catalog.GetString("Turn Station Off", "Clears any selected radio station"));
            }
            if (Session.CurrentUser.AutoplayKey != ObjectKey.Empty) {
                options.Add(StationOptions.Autoplay, Catalog.GetString("AutoPlay Station", "The title of the user's autoplay station"));
            }

            View.ShowStationMenu(options, userData);
        }
        
        private void view_SourceActionActivated(object sender, object userData)
        {
			Source currentSource = SelbevioPlayerFrontend.CurrentSource;
            if (currentSource != null)
            {
            	View.ShowSourceMenu(currentSource, 0, userData);
            }
        }

        private void view_TrackActionActivated(object sender, object userData)
        {
            ShowStationMenuIfAvailable(userData);
        }

        private void view_TrackActivated(object sender, object userData)
        {
            ShowStationMenuIfAvailable(userData);
        }

        /// <summary>
        /// Despite its name, this shows the track menu for the current track, or the source menu
        /// when no track is current. While the live stream state is unknown, it shows an error
        /// toast instead.
        /// </summary>
        private void ShowStationMenuIfAvailable(object userData) {
			if(in_unknown_state) {
				var text = Catalog.GetString("Additional options currently unavailable.");
                DialogManager.ShowToast(ToastType.Error, text, true);
				return;
			}
            Track currentTrack = SelbevioPlayerFrontend.CurrentTrack;
            if (currentTrack != null)
            {
                // Track actions need the right contextual menus, so the current track is used as the source context.
                View.SourceContextForTracks = currentTrack;
                
                View.ShowTrackMenu(currentTrack, 0, userData);
            }
            else
            {
				View.ShowSourceMenu(SelbevioPlayerFrontend.CurrentSource, 0, userData);
            }
        }

        void view_StationOptionActivated (object sender, object userData)
        {
            ShowStationMenu(userData);
        }
        
        void view_StationOptionSelected (StationOptions option)
        {
        	SelbevioPlayerFrontend.SetStationOption(option);
        }

        /// <summary>
        /// The section number is cast to PlayerListSection.ValueType; items that are not a Source,
        /// and sections other than Queue and Normal, are ignored.
        /// </summary>
        protected override void view_ItemActionActivated(object sender, int index, int section, ObjectModel item, object userData)
        {
            if (!(item is Source)) {
                return;
            }

            var valueType = (PlayerListSection.ValueType) section;
            switch (valueType)
            {
                case PlayerListSection.ValueType.Queue:
                    // Queue items get their menu without a track context, and the context is set
                    // back to the saved source afterwards for later track menus.
                    View.SourceContextForTracks = null;
                    View.ShowSourceMenu(item as Source, index, userData);
                    View.SourceContextForTracks = SavedSource;
                    break;
                case PlayerListSection.ValueType.Normal:
                    View.SourceContextForTracks = SavedSource;
                    if (item is Track)
                    {
                        View.ShowTrackMenu(item as Track, index, userData);
                    }
                    else
                    {
                        View.ShowSourceMenu(item as Source, index, userData);
                    }
                    break;
            }
        }

        protected override void view_ItemActivated(object sender, int index, int section, ObjectModel item)
        {
            var valueType = (PlayerListSection.ValueType) section;
            if (item is Track && valueType == PlayerListSection.ValueType.Normal)
            {
				// Row index maps into saved_keys, which stays aligned with the displayed tracks
				// because of the null filtering after track loading. The frontend then skips to
				// that key's sequencer position.
				SelbevioPlayerFrontend.SkipToTrackIndex(saved_keys[index].SequencerIndex);
            } else if(valueType == PlayerListSection.ValueType.Queue) {
                // Queue rows pass their row index straight to the frontend.
                SelbevioPlayerFrontend.LoadFromQueue(index);
            }
        }
        
        /// <summary>
        /// Only the frontend flag is flipped here; the view's toggle is refreshed by the next
        /// player state change or append.
        /// </summary>
        void view_AutoPlayToggleActivated (object sender, object userData)
        {
            SelbevioPlayerFrontend.ToggleAutoPlay();
        }
        #endregion
    }
}
