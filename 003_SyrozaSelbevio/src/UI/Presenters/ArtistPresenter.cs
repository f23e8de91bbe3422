/*
 * Loads one artist by key and fills an artist view with its tracks, albums, nearby concerts and
 * related, influenced and influential artists, and handles the view's actions: scope switches,
 * radio, sharing, "more" and favorites. The constructor subscribes to view and session events and
 * calls Load, which requests the artist preferring the cache. OnLoadedArtist redirects to the root
 * key when it differs, fetches the extra fields when any required list is missing, and then
 * UpdateResults builds an ArtistInfo of list models and hooks model_Loaded onto them. GetState
 * combines those lists into one view state, and UpdateScope fills the results only once that state
 * is Loaded. The fields artist, info and artist_in_favorites are shared by all of these, and every
 * asynchronous callback checks Disposed before touching them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Presenters
{
    public class ArtistPresenter : AggregateListPresenter<ObjectModel, IArtistView>
    {
        const string TAG = "ArtistPresenter";
        /// <summary>
        /// Starts as the key passed in and is replaced by the artist's root key when the loaded
        /// artist reports a different one.
        /// </summary>
        ObjectKey artist_key;
        Artist artist;
        /// <summary>
        /// Null until UpdateResults builds it, and reset to null by every Load, so GetState reports
        /// Empty in between.
        /// </summary>
        ArtistInfo info;
        bool can_navigate_to_stations;
        /// <summary>
        /// Seeded from artist.IsInFavorites in UpdateResults and flipped only after the web service
        /// confirms an add or remove.
        /// </summary>
        bool artist_in_favorites;

        /// <summary>
        /// Extra field names requested with GetWithExtras; they supply the review, key lists,
        /// counts and nearby concerts that UpdateResults reads.
        /// </summary>
        static readonly string [] ArtistInfoExtras = new [] {
            "review", "hasReview", "relatedArtists", "influentialArtists", "influencedArtists",
            "albumKeys", "trackKeys", "albumCount", "length", "twitterName", "concertsNearby"
        };

        public ArtistPresenter (string artistKey, IArtistView view, bool canNavigateToStations = true) : base (view)
        {
            Log.Info (TAG, "Showing artist {0}", artistKey);
            artist_key = artistKey;
            can_navigate_to_stations = canNavigateToStations;
            View.HeaderView.ScopeChanged += view_ScopeChanged;
            View.ArtistRadioActivated += view_ArtistRadioActivated;
            View.ShareArtistActivated += view_ShareArtistActivated;
            View.MoreActivated += view_MoreActivated;
            View.FavoriteActivated += view_FavoriteActivated;
            Session.ConnectionStatusChanged += ConnectionStatusChanged;

            Load ();
        }

        /// <summary>
        /// Model handlers are removed first, while info is still set, so list models that finish
        /// loading later no longer call into this presenter.
        /// </summary>
        public override void Dispose ()
        {
            RemoveModelLoadedEventHandlers ();

            View.HeaderView.ScopeChanged -= view_ScopeChanged;
            View.HeaderView.ResetScopeButton ();
            View.ArtistRadioActivated -= view_ArtistRadioActivated;
            View.ShareArtistActivated -= view_ShareArtistActivated;
            View.MoreActivated -= view_MoreActivated;
            View.FavoriteActivated -= view_FavoriteActivated;
            Session.ConnectionStatusChanged -= ConnectionStatusChanged;

            base.Dispose ();
        }

        /// <summary>
        /// Reloads everything when the service becomes reachable again; otherwise it only resets
        /// the scope button and leaves the current results in place.
        /// </summary>
        private void ConnectionStatusChanged (object sender, ConnectionStatusArgs args)
        {
            if (Disposed) {
                return;
            }

            if (Session.IsSelbevioServiceAccessible) {
                Load ();
            } else {
                View.HeaderView.ResetScopeButton ();
            }
        }

        /// <summary>
        /// Scope switches are ignored until every list has loaded, because UpdateScope passes info
        /// straight to the view.
        /// </summary>
        void view_ScopeChanged (ScopeAction action)
        {
            if (GetState (info) == ListViewState.Loaded) {
                UpdateScope ();
            }
        }

        protected override void Load ()
        {
            string emptyText;
            SelbevioCatalog.GetArtistEmptyText (out emptyText);
            View.SetEmptyText (emptyText, string.Empty);

            // Handlers must come off the old list models before info is dropped; otherwise a stale
            // model finishing later would still trigger model_Loaded.
            RemoveModelLoadedEventHandlers ();
            info = null;
            Session.ObjectModels.Get<Artist> (
                artist_key,
                OnLoadedArtist,
                ObjectModelLoadBehavior.PreferCache);
        }

        /// <summary>
        /// Completion callback for Load and for its own root-key lookup; it ends in UpdateResults,
        /// possibly after one or two further asynchronous fetches.
        /// </summary>
        void OnLoadedArtist (Artist loadedArtist)
        {
            if (Disposed) {
                return;
            }

            if (loadedArtist == null) {
                Log.Error (TAG, "Failed to load artist for key: {0}", artist_key);
                return;
            }

            // The key resolved to a non-root artist, so the root artist is looked up in the
            // offline cache only; a cache hit re-enters this method, and a miss fetches the root
            // artist with extras directly.
            if (loadedArtist.ObjectKey != loadedArtist.RootObjectKey) {
                artist_key = loadedArtist.RootObjectKey;
                Session.ObjectModels.Get<Artist> (
                    artist_key,
                    cachedArtist => {
                        if (cachedArtist != null) { // Artist in cache, go with it
                            OnLoadedArtist (cachedArtist);
                            return;
                        }
                        TypedObjectKey tok = new TypedObjectKey {
                            Type = ObjectType.Artist,
                            Key = artist_key
                        };
                        Session.ObjectModels.GetWithExtras<Artist> (
                            tok,
                            ArtistInfoExtras,
                            result => {
                                if (Disposed) {
                                    return;
                                }

                                if (result == null) {
                                    Log.Error (TAG, "Failed to load artist for key: {0}", artist_key);
                                    return;
                                }

                                artist = result;
                                UpdateResults ();
                            });
                    },
                    ObjectModelLoadBehavior.OfflineOnly);
                return;
            }

            artist = loadedArtist;
            // When all six fields are present the extras are already loaded and results can be
            // built at once; otherwise the header is shown early from the basic fields while the
            // extras are fetched.
            if (artist.Review != null
             && artist.TrackKeys != null
             && artist.AlbumKeys != null
             && artist.RelatedArtists != null
             && artist.InfluencedArtists != null
             && artist.InfluentialArtists != null) {
                UpdateResults ();
            } else {
                UpdateHeader ();
                Session.ObjectModels.GetWithExtras<Artist> (
                    artist.TypedObjectKey,
                    ArtistInfoExtras,
                    result => {
                        if (Disposed) {
                            return;
                        }

                        if (result == null) {
                            Log.Error (TAG, "Failed to load extras for artist: {0}", artist_key);
                            return;
                        }

                        artist = result;
                        UpdateResults ();
                    });
            }
        }

        /// <summary>
        /// Live events open their purchase URL in a web view; every other item is navigated to with
        /// the "disable more by artist" extra set to the string form of true.
        /// </summary>
        protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item)
        {
            var live_event = item as LiveEvent;
            if (live_event != null) {
                NavigationManager.NavigateToWebView (live_event.PurchaseUrl, live_event.EventName);
            } else {
                NavigationManager.Navigate (item,
                    new Dictionary<string, string> () {
                        { NavigationManager.EXTRAS_DISABLE_MORE_BY_ARTIST, Convert.ToString (true) }
                    }
                );
            }
        }

        protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData)
        {
            // The item is cast with as, so a non-Source item reaches ShowSourceMenu as null.
            View.ShowSourceMenu (item as Syroza.Selbevio.Data.Source, index, userData);
        }

        void view_ShareArtistActivated (object sender, EventArgs e)
        {
            NavigationManager.Navigate (typeof(ISharingView), artist);
        }

        void view_ArtistRadioActivated (object sender, EventArgs e)
        {
            NavigationManager.NavigateToOrPlaySource (artist, can_navigate_to_stations);
        }

        /// <summary>
        /// Extras carry the category value and the artist key; the LiveEvent category opens the
        /// live-events view and every other category opens the sources view.
        /// </summary>
        void view_MoreActivated (object sender, ArtistViewCategory type)
        {
            Dictionary<string, string> extras = new Dictionary<string, string> {
                { NavigationManager.EXTRAS_TYPE, type.Value.ToString () },
                { NavigationManager.EXTRAS_KEY, (string)artist.ObjectKey }
            };

            switch (type.Value) {
            case ArtistViewCategory.ValueType.LiveEvent:
                NavigationManager.Navigate (typeof(IArtistMoreLiveEventsView), extras);
                break;
            default:
                NavigationManager.Navigate (typeof(IArtistMoreSourcesView), extras);
                break;
            }
        }

        /// <summary>
        /// Toggles favorites through the web service and updates local state only on success; for
        /// example, with artist_in_favorites false it calls AddToFavorites and on a true result
        /// sets it to true.
        /// </summary>
        void view_FavoriteActivated (object sender, EventArgs e)
        {
            if (artist == null) {
                Log.Warning (TAG, "Favorite button activated with no artist, ignoring.");
                return;
            }

            Action<SelbevioResultCallback<bool>, IEnumerable<ObjectKey>> favorites_action;
            string error_message;

            if (artist_in_favorites) {
                Log.Info (TAG, "Removing from favorites");
                favorites_action = SelbevioServices.WebService.RemoveFromFavorites;
                error_message = Vernacular.Catalog.GetString ("Error removing from favorites");
            } else {
                Log.Info (TAG, "Add to favorites");
                favorites_action = SelbevioServices.WebService.AddToFavorites;
                error_message = Vernacular.Catalog.GetString ("Error adding to favorites");
            }

            // The state at click time is captured so the callback flips relative to it, not to
            // whatever the field holds when the response arrives.
            var was_in_favorites = artist_in_favorites;
            favorites_action (
                result => {
                    if (Disposed) {
                        return;
                    }

                    // A null or false result shows a toast and leaves the favorite state and text
                    // unchanged.
                    if (result == null || !result.Result) {
                        DialogManager.ShowToast (ToastType.Error, error_message);
                    } else {
                        artist_in_favorites = !was_in_favorites;
                        UpdateFavoriteText ();
                    }
                },
                new ObjectKey[] { artist.ObjectKey }
            );
        }

        /// <summary>
        /// Overview, and no scope at all, show live events, albums and tracks; the related scope
        /// shows influenced, influential and related artists; the bio scope sets nothing here
        /// because UpdateHeader already passes the review to the view.
        /// </summary>
        void UpdateScope ()
        {
            try {
                switch (View.HeaderView.CurrentScope) {
                case ScopeAction.ArtistOverview:
                case ScopeAction.None:
                    View.SetResults (artist, info, new List<ArtistViewCategory> {
                        new ArtistViewCategory (ArtistViewCategory.ValueType.LiveEvent),
                        new ArtistViewCategory (ArtistViewCategory.ValueType.Albums),
                        new ArtistViewCategory (ArtistViewCategory.ValueType.Tracks)
                    });
                    break;
                case ScopeAction.RelatedArtists:
                    View.SetResults (artist, info, new List<ArtistViewCategory> {
                        new ArtistViewCategory (ArtistViewCategory.ValueType.Influenced),
                        new ArtistViewCategory (ArtistViewCategory.ValueType.Influential),
                        new ArtistViewCategory (ArtistViewCategory.ValueType.Related)
                    });
                    break;
                case ScopeAction.ArtistBio:
                    break;
                }
            } catch (Exception ex) {
                Log.Error (TAG, ex, "Exception in UpdateScope()");
            }
        }

        /// <summary>
        /// Fills the header from the artist's basic fields; it is safe to call before the extras
        /// arrive.
        /// </summary>
        void UpdateHeader ()
        {
            if (View == null || artist == null) {
                return;
            }

            View.HeaderView.Title = artist.Name;
            View.SetArtistRadioEnabled (artist.HasRadio);
            View.SetBio (artist.Review);
            View.SetArtistStationName (artist.Name);
        }

        /// <summary>
        /// Builds the list models from the artist's key lists, registers the scope button and
        /// pushes the combined state to the view.
        /// </summary>
        void UpdateResults ()
        {
            if (View == null || artist == null) {
                return;
            }

            // Example: an artist with a review but no related keys yields [ArtistOverview,
            // ArtistBio], a count of 2, so the scope button is registered with the overview
            // selected.
            var scopes = new List<ScopeAction> { ScopeAction.ArtistOverview };

            if (artist.HasReview) {
                scopes.Add (ScopeAction.ArtistBio);
            }

            // A list counts only when it is non-null and non-empty, so an empty array adds no
            // related scope.
            Func<ObjectKey[], bool> valid_keys_test = keys => keys != null && keys.Length > 0;
            if (valid_keys_test (artist.RelatedArtists) ||
                valid_keys_test (artist.InfluencedArtists) ||
                valid_keys_test (artist.InfluentialArtists)) {
                scopes.Add (ScopeAction.RelatedArtists);
            }

            if (scopes.Count > 1) {
                View.HeaderView.RegisterScopeButton (scopes, ScopeAction.ArtistOverview);
            }

            var album_count_extra = "Artist.albumCount";
            // Tracks and albums come from the object-model cache with no callback; the three
            // artist lists are fetched remotely, each with the album-count extra.
            info = new ArtistInfo {
                Tracks = Session.ObjectModels.Get<Track> (artist.TrackKeys, null, ObjectModelLoadBehavior.PreferCache),
                Albums = Session.ObjectModels.Get<Album> (artist.AlbumKeys, null, ObjectModelLoadBehavior.PreferCache),
                LiveEvents = artist.ConcertsNearby,
                Related = LoadArtistListModel (artist.RelatedArtists, album_count_extra),
                Influenced = LoadArtistListModel (artist.InfluencedArtists, album_count_extra),
                Influential = LoadArtistListModel (artist.InfluentialArtists, album_count_extra)
            };

            UpdateHeader ();
            // Handlers are attached after info is built, and the state is checked immediately,
            // because lists served from cache may already be loaded.
            SetupModelLoadedEventHandlers ();

            var info_state = GetState (info);
            if (info_state == ListViewState.Loaded) {
                UpdateScope ();
            }

            artist_in_favorites = artist.IsInFavorites;
            UpdateFavoriteText ();

            View.State = info_state;
        }

        void UpdateFavoriteText ()
        {
            if (artist_in_favorites) {
                View.SetFavoriteText (Vernacular.Catalog.GetString ("Remove artist from Favorites"));
            } else {
                View.SetFavoriteText (Vernacular.Catalog.GetString ("Add artist to Favorites"));
            }
            View.SetIsFavorited (artist_in_favorites);
        }

        /// <summary>
        /// A null key array returns null, which GetState treats as an error; an empty array returns
        /// a model that finishes on the main thread with success; otherwise the artists are fetched
        /// remotely on a thread-pool thread.
        /// </summary>
        ListModel<Artist> LoadArtistListModel (ObjectKey[] keys, string extras)
        {
            if (keys == null) {
                return null;
            }

            var model = new ListModel<Artist> ();
            if (keys.Length == 0) {
                ThreadAssist.ProxyToMainAlways (() => model.DoneLoading (true));
                return model;
            }

            var keysTok = new TypedObjectKey [keys.Length];
            for (int i = 0; i < keysTok.Length; i++) {
                keysTok [i] = new TypedObjectKey {
                    Key = keys [i],
                    Type = ObjectType.Artist
                };
            }
                
            // The returned model is filled asynchronously; callers observe completion through its
            // Loaded event.
            ThreadAssist.SpawnThreadPool (() => {
                int processedCount = keysTok.Length;
                int modelsLoaded = 0;
                var keyList = new LinkedList<ObjectKey> ();
                foreach (var objKey in keysTok) {
                    keyList.AddLast (objKey.Key);
                }
                var list = Session.ObjectModels.GetRemote<Artist> (keyList, extras);

                // The handler is declared before it is assigned so the lambda can refer to itself
                // and unsubscribe after its first run.
                EventHandler<ModelLoadedEventArgs> loaded = null;
                loaded = (sender, e) => {
                    list.Loaded -= loaded;
                    if (list.Count > 0) {
                        // processedCount counts down from the key count; the server may return
                        // fewer artists than requested.
                        processedCount -= list.Count;
                        modelsLoaded += list.Count;
                        model.AddRange (list);
                    }
                    // The handler runs only once, so loading finishes here whatever was returned.
                    ThreadAssist.ProxyToMainAlways (() => model.DoneLoading (modelsLoaded > 0));
                };
                list.Loaded += loaded;
            });

            return model;
        }

        /// <summary>
        /// The same model_Loaded handler goes on all five lists; live events are a plain field, not
        /// a list model, and are not watched.
        /// </summary>
        void SetupModelLoadedEventHandlers ()
        {
            if (info == null) {
                return;
            }

            if (info.Tracks != null) {
                info.Tracks.Loaded += model_Loaded;
            }

            if (info.Albums != null) {
                info.Albums.Loaded += model_Loaded;
            }

            if (info.Influenced != null) {
                info.Influenced.Loaded += model_Loaded;
            }

            if (info.Influential != null) {
                info.Influential.Loaded += model_Loaded;
            }

            if (info.Related != null) {
                info.Related.Loaded += model_Loaded;
            }
        }

        /// <summary>
        /// Mirrors SetupModelLoadedEventHandlers, so both must change together when a list is
        /// added.
        /// </summary>
        void RemoveModelLoadedEventHandlers ()
        {
            if (info == null) {
                return;
            }

            if (info.Tracks != null) {
                info.Tracks.Loaded -= model_Loaded;
            }

            if (info.Albums != null) {
                info.Albums.Loaded -= model_Loaded;
            }

            if (info.Influenced != null) {
                info.Influenced.Loaded -= model_Loaded;
            }

            if (info.Influential != null) {
                info.Influential.Loaded -= model_Loaded;
            }

            if (info.Related != null) {
                info.Related.Loaded -= model_Loaded;
            }
        }

        /// <summary>
        /// Runs whenever any watched list finishes and recomputes the combined state, so the
        /// results appear only after the last list loads.
        /// </summary>
        void model_Loaded (object sender, ModelLoadedEventArgs args)
        {
            if (Disposed) {
                return;
            }

            var state = GetState (info);
            if (state == ListViewState.Loaded) {
                UpdateScope ();
            }

            View.State = state;
        }

        /// <summary>
        /// Checks lists in the fixed order tracks, albums, influenced, influential, related,
        /// returning at the first one that is loading or has errors, so an error in a later list is
        /// not reported while an earlier one is still loading.
        /// </summary>
        ListViewState GetState (ArtistInfo info)
        {
            if (info == null) {
                return ListViewState.Empty;
            } else if (info.Tracks == null ||
                info.Albums == null ||
                info.Influenced == null ||
                info.Influential == null ||
                info.Related == null) {
                return ListViewState.Error;
            }

            var item_count = 0;

            if (info.Tracks.IsLoading) {
                return ListViewState.Loading;
            } else if (info.Tracks.HasErrors) {
                return ListViewState.Error;
            }
            item_count += info.Tracks.Count;

            if (info.Albums.IsLoading) {
                return ListViewState.Loading;
            } else if (info.Albums.HasErrors) {
                return ListViewState.Error;
            }
            item_count += info.Albums.Count;

            if (info.Influenced.IsLoading) {
                return ListViewState.Loading;
            } else if (info.Influenced.HasErrors) {
                return ListViewState.Error;
            }
            item_count += info.Influenced.Count;

            if (info.Influential.IsLoading) {
                return ListViewState.Loading;
            } else if (info.Influential.HasErrors) {
                return ListViewState.Error;
            }
            item_count += info.Influential.Count;

            if (info.Related.IsLoading) {
                return ListViewState.Loading;
            } else if (info.Related.HasErrors) {
                return ListViewState.Error;
            }
            item_count += info.Related.Count;

            // Example: 0 tracks, 3 albums and no artists sum to 3, giving Loaded; all zero gives
            // Empty; live events are not counted.
            return item_count > 0 ? ListViewState.Loaded : ListViewState.Empty;
        }
    }
}
