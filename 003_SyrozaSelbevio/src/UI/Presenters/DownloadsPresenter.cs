/*
 * Presents the user's downloaded music in Overview, Albums and Songs, and Playlists scopes, and
 * follows the offline sync engine to show a syncing indicator. The constructor reads the
 * remembered scope from the session, subscribes to sync-engine and connection changes, then loads;
 * Dispose detaches these along with the manage-downloads handler. Each load refreshes the
 * empty-state text and syncing flag, then asks the user's collection for downloads filtered by the
 * type mapped from the current scope. Scope changes are written back to the session, so a new
 * presenter starts in the last chosen scope.
 */
using System;
using System.Collections.Generic;

using Syroza.Data;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;

using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
    public class DownloadsPresenter : BaseCollectionPresenter<IDownloadsView>
    {
        const string TAG = "DownloadsPresenter";

        readonly SyncEngine sync_engine;
        /// <summary>
        /// Last sync state seen, kept to detect the GettingModels to Syncing transition.
        /// </summary>
        SyncState          current_sync_state;
        /// <summary>
        /// Initialised from the session's remembered scope at construction and updated in
        /// view_ScopeChanged.
        /// </summary>
        ScopeAction        current_scope = Session.DownloadsScopeState;

        public DownloadsPresenter (IDownloadsView view, int count = 250, bool canNavigateToStationCatalog = true) : base (view, Session.CurrentUser)
        {
            // Read before InitScope and Load so both use the scope restored from the session.
            ScopeAction scope = this.CurrentScope;

            if (View.HeaderView != null) {
                View.HeaderView.Title = Catalog.GetString ("Downloads");
            }

            // The current state is captured before subscribing, so the first property change has
            // something to compare against.
            sync_engine = Session.OfflineSync.SyncEngine;
            current_sync_state = sync_engine.State;
            sync_engine.PropertyChanged += OnSyncEnginePropertyChanged;

            Session.ConnectionStatusChanged += OnSessionConnectionStatusChanged;

            InitScope(scope);
            Load ();

            view.ManageDownloadsActivated += view_ManageDownloadsActivated;

            View.SetBannerText (Catalog.GetString("A new way to manage your downloads."),
                Catalog.GetString("Synced music is now Downloads. You can manage all the music you downloaded for offline listening right here. See what you've downloaded, or remove music to free up space."),
                Catalog.Format (Catalog.GetString ("{0} >", "{0} prompts the user to learn more about Downloads"), Catalog.GetString ("Learn more")));
        }

        protected override ScopeAction CurrentScope {
            get { return current_scope; }
        }

        protected override void collection_CollectionChanged (object sender, CollectionEventArgs e)
        {
            if (collection == null)
                return;
            
            Load ();
        }

        protected override void UpdatePersonalizedRadioEnabled ()
        {
            // Enabled only while the service is not accessible; when it is reachable the control
            // is disabled.
            var enabled = !Session.IsSelbevioServiceAccessible;
            View.SetPersonalizedRadioEnabled (enabled);
        }

        public override string GetSecondaryStationText ()
        {
            return Catalog.GetString ("Your downloads on shuffle");
        }

        public override void Dispose ()
        {
            View.ManageDownloadsActivated -= view_ManageDownloadsActivated;

            Session.ConnectionStatusChanged -= OnSessionConnectionStatusChanged;
            sync_engine.PropertyChanged -= OnSyncEnginePropertyChanged;

            base.Dispose ();
        }

        /// <summary>
        /// Maps a scope to the download type filter; Overview and any other scope give null, which
        /// is passed to GetDownloads as is.
        /// </summary>
        GetSynced_Type? GetTypeParameter(ScopeAction scope) {
            switch (scope) {
            case ScopeAction.Playlists:
                return GetSynced_Type.Playlists;
            case ScopeAction.AlbumsAndSongs:
                return GetSynced_Type.TracksAndAlbums;
            default:
                return null;
            }
        }

        /// <summary>
        /// Overview sorts by date added, every other scope by name.
        /// </summary>
        GetSynced_Sort? GetSortParameter(ScopeAction scope) {
            switch(scope) {
            case ScopeAction.Overview:
                return Net.GetSynced_Sort.DateAdded;
            default:
                return Net.GetSynced_Sort.Name;
            }
        }

        protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback,
                int index = 0, bool useCache = false)
        {
            // Without a user, an already finished empty list is returned and the callback is not
            // invoked.
            if (user == null) {
                var emptyList = new ListModel<ObjectModel> ();
                emptyList.DoneLoading (true);
                return emptyList;
            }

            string emptyText, emptyInstructions;
            // The object cast forces a reference comparison, telling GetDownloadsEmptyText whether
            // the viewed user is the signed-in one.
            SelbevioCatalog.GetDownloadsEmptyText (user.Name, (object) user == Session.CurrentUser, user.LanguageGender, out emptyText, out emptyInstructions);

            View.SetEmptyText (emptyText, emptyInstructions);

            UpdateSyncState();

            // A missing collection puts the view in the error state and returns an empty list
            // without invoking the callback.
            if (collection == null) {
                View.State = ListViewState.Error;
                return new ListModel<ObjectModel>();
            }

            var type = GetTypeParameter(CurrentScope);
            return collection.GetDownloads (callback, type);
        }


        protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item)
        {
            // user must be non-null here, since its ObjectKey is read unconditionally; every
            // navigation below carries it.
            var extras = new Dictionary<string, string> {
                {NavigationManager.EXTRAS_USER_KEY, (string)user.ObjectKey}
            };

            // A track opens its album's source list, keyed by AlbumKey, rather than the track
            // itself.
            if (item is Track) {
                extras.Add(NavigationManager.EXTRAS_TYPE, "a");
                extras.Add(NavigationManager.EXTRAS_KEY, (string)((Track)item).AlbumKey);
                NavigationManager.Navigate (typeof (ISourceListView), extras);
            } else if((item as Artist) != null && CurrentScope == ScopeAction.AlbumsAndSongs) {
                // Artists open the downloaded albums-and-tracks list only in the Albums and Songs
                // scope; in other scopes they take default navigation.
                NavigationManager.Navigate (typeof (IDownloadAlbumAndTracksListView), item, extras);
            } else {
                NavigationManager.Navigate (item, extras);
            }
        }

        protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData)
        {
            View.ShowSourceMenu(item as Source, index, userData);
        }

        /// <summary>
        /// A new list is built on every read, so a caller changing it does not alter the scope set.
        /// </summary>
        protected override IList<ScopeAction> Scopes {
            get {
                return new List<ScopeAction> {
                    ScopeAction.Overview,
                    ScopeAction.AlbumsAndSongs,
                    ScopeAction.Playlists
                };
            }
        }

        protected override void view_ScopeChanged (ScopeAction scope)
        {
            // The selected scope, Overview included, is saved as the remembered scope.
            if (scope != Session.DownloadsScopeState)
                Session.DownloadsScopeState = scope;
            current_scope = scope;

            base.view_ScopeChanged(scope);
        }

        protected void view_ManageDownloadsActivated (object sender, EventArgs args)
        {
            NavigationManager.Navigate (typeof(ISyncManagerView));
        }

        protected override void UpdateScope ()
        {
            if (collection == null)
                return;

            Load();

            if (View.HeaderView != null) {
                View.HeaderView.CurrentScope = Session.DownloadsScopeState;
            }
        }

        public override void OnPersonalizedRadioActivated ()
        {
            NavigationManager.Play (user.TasteProfileRadioKey, -1, true, true);
        }

        protected override bool SupportsDragLoad {
            get { return true; }
        }

        protected override void view_LoadActivated (object sender, ListLoadType type, int index)
        {
            // A drag load reloads the whole downloads list and replaces it, ignoring the index; a
            // failed or empty result only hides the indicator.
            if (type == ListLoadType.DragLoad) {
                if (SupportsDragLoad) {
                    View.ShowDragLoadingIndicator = true;
                    Load(callback => {
                        // The presenter can be disposed before the load completes, so the view is
                        // left alone then.
                        if (Disposed)
                            return;

                        View.ShowDragLoadingIndicator = false;
                        if (callback.Success && callback.Result != null)
                            SetList (callback.Result, null);
                    });
                }
                return;
            } else {
                base.view_LoadActivated (sender, type, index);
            }
        }

        /// <summary>
        /// Records the engine state and maps it to a flag: Unavailable, Idle and Waiting show not
        /// syncing; GettingModels and Syncing show syncing; any other value only logs a warning and
        /// leaves the indicator unchanged.
        /// </summary>
        private void UpdateSyncState()
        {
            SyncState sync_state = current_sync_state = sync_engine.State;

            switch (sync_state) {
                case SyncState.Unavailable:
                case SyncState.Idle:
                case SyncState.Waiting:
                    View.SetSyncing (false);
                    break;
                case SyncState.GettingModels:
                case SyncState.Syncing:
                    View.SetSyncing (true);
                    break;
                default:
                    Hyena.Log.Warning (TAG, "Unknown sync state: {0}", sync_state);
                    break;
            }
        }

        private void OnSyncEnginePropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SyncState") {
                // The stored state is compared before UpdateSyncState overwrites it, which is why
                // this check comes first.
                if (current_sync_state == SyncState.GettingModels && sync_engine.State == SyncState.Syncing) {
                    // transitioning from GettingModels to Syncing means we
                    // received a new download set, so reload the collection.
                    Load();
                }

                UpdateSyncState();
            }
        }

        protected override void OnSessionConnectionStatusChanged(object sender, ConnectionStatusArgs args)
        {
            base.OnSessionConnectionStatusChanged (sender, args);
            UpdateBanner ();
        }

        protected override void UpdateBanner ()
        {
            // Shown only when the session still wants the downloads banner and the service is
            // reachable; dismissing sets the first flag false.
            SetBannerVisible(Session.ShouldShowDownloadsBanner && Session.IsSelbevioServiceAccessible);
        }

        protected override void view_DismissBannerActivated(object sender, EventArgs e)
        {
            Session.UpdateShowDownloadsBanner(false);
            base.view_DismissBannerActivated(sender, e);
        }

        public override void OnLearnMoreLinkActivated ()
        {
            NavigationManager.NavigateToExternalUri(new Uri("http://help.streaming.example/customer/portal/articles/1594121"));
        }
    }
}
