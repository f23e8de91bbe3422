/*
 * Shows the current user's limited set of downloaded songs as a numbered list, and keeps it in
 * step with the collection, the connection and the offline sync engine. The constructor subscribes
 * to view, session, sync engine and collection events, then starts two asynchronous loads: the
 * tracks from the collection and the LimitedDownloads model for the header. Each track load goes
 * through OnTracksLoaded into select_download_items. GetListItems builds rows from that list, and
 * GetSourceIndex maps a tapped row back to a source position, so both must apply the same
 * visibility filter. Dispose removes the handlers the constructor added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Hyena;
using Vernacular;
using Syroza;
using Syroza.Data;
using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class SelectDownloadsPresenter : Presenter<ISelectDownloadsView>
    {
        private const string TAG = "SelectDownloadsPresenter";
        const string METRICS_ORIGINATING_UI = "SelectDownloadsPage";

        private User user;
        private Collection collection;
        private ListModel<ObjectModel> select_download_items;
        private LimitedDownloads limited_downloads;
        private SyncEngine sync_engine;

        /// <summary>
        /// Session.CurrentUser must be non-null at construction, because SetEmptyText reads
        /// user.Name right after SetupUser.
        /// </summary>
        public SelectDownloadsPresenter(ISelectDownloadsView view, bool canNavigateToStationCatalog = true)
            : base(view)
        {
            SetupUser();
            SetEmptyText();

            // Search is hidden while the service is unreachable. OnSessionConnectionStatusChanged
            // and SetListItems apply this again whenever the connection or the list changes.
            view.SetSearchHidden (!Session.IsSelbevioServiceAccessible);

            // reset this button in case last time it was on the other tab
            View.HeaderView.ResetScopeButton ();

            View.HeaderView.Title = Catalog.GetString("Downloads");

            view.SearchActivated += view_SearchActivated;
            view.UnlimitedUpsellActivated += view_UpsellActivated;
            view.ItemActivated += view_ItemActivated;
            view.ItemActionActivated += view_ItemActionActivated;
            view.TrackAdded += view_TrackAdded;
            view.ManageDownloadsActivated += view_ManageDownloadsActivated;
            view.LoadActivated += view_LoadActivated;
            view.PersonalizedRadioActivated += view_PersonalizedRadioActivated;
            view.HeaderActionActivated += view_HeaderActionActivated;

            // The sync engine is optional. When it exists, its current state is pushed to the view
            // at once, so the syncing indicator is correct before the first PropertyChanged
            // arrives.
            if (Session.OfflineSync != null) {
                sync_engine = Session.OfflineSync.SyncEngine;
                if (sync_engine != null) {
                    sync_engine.PropertyChanged += OnSyncEnginePropertyChanged;
                    UpdateSyncState ();
                }
            }

            Session.ConnectionStatusChanged += OnSessionConnectionStatusChanged;

            // listen for playlist additions/removals to refresh the downloaded tracks view
            if (user != null) {
                collection = user.Collection;

                // This is only necessary for the current user's collection changes.  Other users do not sync to mobile.
                if (user == session.CurrentUser && collection != null) {
                    // Dispose unsubscribes whenever collection is set, even for other users.
                    // Removing a handler that was never added has no effect.
                    collection.CollectionChanged += collection_CollectionChanged;
                }
            }

            View.SetDownloadLimit(Session.SelectDownloadLimits);
            // The same limit also drives the footer text and the number of placeholder rows that
            // GetListItems pads to.
            View.SetDownloadsStationText(Catalog.GetString("Downloads"), Catalog.Format(Catalog.GetString("Your {0} songs to play anytime", "{0} is the number of downloads a user is allowed"), Session.SelectDownloadLimits));

            View.SetFooterText(SelbevioCatalog.GetDownloadUpToNSongsADay(Session.SelectDownloadLimits), Catalog.GetString("New downloads will automatically replace the oldest ones."));

            LoadDownloadedTracks();
            UpdateLimitedDownloadsAndHeaderImage ();
        }

        /// <summary>
        /// Loads the LimitedDownloads model, preferring the cache, and keeps it for the header
        /// context menu. The header image is set only after the model's images have been stored. A
        /// null result leaves the previous model and image in place.
        /// </summary>
        private void UpdateLimitedDownloadsAndHeaderImage ()
        {
            Session.ObjectModels.Get<LimitedDownloads> (Session.CurrentUser.LimitedDownloadsKey, delegate (LimitedDownloads ld) {
                if (ld != null) {
                    limited_downloads = ld;
                    Session.Images.StoreImagesForSource (ld, delegate (Source s, bool d) {
                        View.SetHeaderImageUri (ld.IconUri);
                    });
                }
            }, ObjectModelLoadBehavior.PreferCache);
        }

        /// <summary>
        /// Any change other than a favorites-only one reloads both the track list and the header
        /// model.
        /// </summary>
        protected void collection_CollectionChanged(object sender, CollectionEventArgs e)
        {
            // Do not refresh the downloaded tracks if only other collection changes
            if (collection == null || e.FavoritesChanged) {
                return;
            }

            LoadDownloadedTracks();
            UpdateLimitedDownloadsAndHeaderImage ();
        }

        /// <summary>
        /// Only turns the scroll-load indicator off. LoadDownloadedTracks fetches the downloads in
        /// one request, so no further page is requested here.
        /// </summary>
        private void view_LoadActivated (object sender, ListLoadType type, int index)
        {
            View.SetScrollLoadIndicatorEnabled (false);
        }

        /// <summary>
        /// Mirrors the constructor's subscriptions, so the session, sync engine and collection no
        /// longer call into this presenter after disposal.
        /// </summary>
        public override void Dispose ()
        {
            View.SearchActivated -= view_SearchActivated;
            View.UnlimitedUpsellActivated -= view_UpsellActivated;
            View.TrackAdded -= view_TrackAdded;
            View.ItemActivated -= view_ItemActivated;
            View.ItemActionActivated -= view_ItemActionActivated;
            View.ManageDownloadsActivated -= view_ManageDownloadsActivated;
            View.LoadActivated -= view_LoadActivated;
            View.PersonalizedRadioActivated -= view_PersonalizedRadioActivated;
            View.HeaderActionActivated -= view_HeaderActionActivated;

            if (sync_engine != null) {
                sync_engine.PropertyChanged -= OnSyncEnginePropertyChanged;
            }

            Session.ConnectionStatusChanged -= OnSessionConnectionStatusChanged;

            if (collection != null) {
                collection.CollectionChanged -= collection_CollectionChanged;
            }

            base.Dispose ();
        }

        void SetupUser ()
        {
            user = Session.CurrentUser;
            if (user != null) {
                collection = user.Collection;
            }
        }

        private void LoadDownloadedTracks()
        {
            if(collection != null)
                collection.GetSelectDownloads(OnTracksLoaded);
        }

        /// <summary>
        /// The callback can arrive after disposal or without data. Both cases are dropped, so the
        /// previously shown items stay.
        /// </summary>
        private void OnTracksLoaded (SelbevioResult<ListModel<ObjectModel>> result)
        {
            if (Disposed || result == null || result.Result == null) {
                return;
            }

            select_download_items = result.Result;
            SetListItems ();
        }

        private void SetEmptyText()
        {
            string text, title;
            SelbevioCatalog.GetSelectDownloadsEmptyText (user.Name, user == Session.CurrentUser, user.LanguageGender, out text, out title);
            View.SetEmptyText (text, title);
        }

        /// <summary>
        /// index is 1-based and advances for every source item, shown or not, so a row's number is
        /// its position in the downloads. Placeholder rows pad the list up to the limit only while
        /// the service is reachable. Example: online, limit 5 and three tracks give rows 1–3 plus
        /// placeholders 4 and 5. Offline, with tracks A, B and C where only A and C are offline
        /// playable, the rows are A numbered 1 and C numbered 3, with no placeholders. Returns null
        /// before the first load.
        /// </summary>
        private List<SelectDownloadListItem> GetListItems()
        {
            if(select_download_items == null)
                return null;
            int index = 1;
            var items = new List<SelectDownloadListItem>();
            foreach (var item in select_download_items) {
                var track = item as Track;
                if(track != null) {
                    if(Session.IsSelbevioServiceAccessible || track.IsOfflinePlayable) {
                        items.Add(SelectDownloadListItem.FromTrack(index, track));
                    }
                }
                index++;
            }

            int limit = Session.SelectDownloadLimits;
            if (Session.IsSelbevioServiceAccessible) {
                for (int i = items.Count; i < limit; i++) {
                    items.Add (SelectDownloadListItem.Placeholder(index));
                    index++;
                }
            }
            return items;
        }

        private void SetListItems()
        {
            View.SetListItems (GetListItems ());

            View.SetSearchHidden (!Session.IsSelbevioServiceAccessible);
            // The state comes from the unfiltered source list. So offline, with only unplayable
            // tracks, the view is Loaded with no rows.
            View.State = select_download_items.Any () ? ListViewState.Loaded : ListViewState.ErrorEmptyList;
        }

        /// <summary>
        /// Placeholder rows are ignored. The mapped source position, not the row, is passed as the
        /// start index into the LimitedDownloads source.
        /// </summary>
        protected void view_ItemActivated(object sender, int index, int section, SelectDownloadListItem item)
        {
            if(item.Type != SelectDownloadListItemType.Track)
                return;

            // index is a row position; it is mapped back to its position in select_download_items.
            index = GetSourceIndex (index);
            if (index < 0)
                return;
            var track = select_download_items[index] as Track;
            if(track != null) {
                SelbevioPlayerFrontend.Load (Session.CurrentUser.LimitedDownloadsKey, index, false, false);
                NavigationManager.NavigateToNowPlaying (true);
            }
        }

        protected void view_ItemActionActivated(object sender, int index, int section, SelectDownloadListItem item, Object userData)
        {
            if (item.Type == SelectDownloadListItemType.Track) {
                index = GetSourceIndex (index);
                if (index < 0)
                    return;
                View.ShowSourceMenu (select_download_items[index] as Source, index, userData);
            }
        }

        /// <summary>
        /// Counts only visible tracks up to the row-th one and returns its position in
        /// select_download_items. It returns -1 for placeholder rows, out-of-range rows or when
        /// there is no data. Example: sources [A, B, C] offline, with B not offline playable, and
        /// row 1 returns 2, which is C. The condition must match GetListItems, or a tap would open
        /// the wrong track.
        /// </summary>
        private int GetSourceIndex (int row)
        {
            if (select_download_items == null)
                return -1;
            int position = 0;
            int shown = 0;
            foreach (var item in select_download_items) {
                var track = item as Track;
                if (track != null && (Session.IsSelbevioServiceAccessible || track.IsOfflinePlayable)) {
                    if (shown == row)
                        return position;
                    shown++;
                }
                position++;
            }
            return -1;
        }

        private void view_SearchActivated(object sender, EventArgs args)
        {
            View.BeginSearch ();
        }

        private void view_UpsellActivated(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Looks up the added track's source, then runs a download-to-device command tagged with
        /// this page for metrics. Only a successful download reloads the list.
        /// </summary>
        private void view_TrackAdded(ObjectKey track)
        {
            Session.ObjectModels.GetSource<Source>(track, delegate(Source source) {
                var command = new DownloadToMobileCommand(source, METRICS_ORIGINATING_UI,
                                                                                    delegate (bool success) {
                                                                                        if (success) {
                                                                                            LoadDownloadedTracks();
                                                                                        }
                                                                                    });
                command.Execute();
            }, false);
        }

        protected void view_ManageDownloadsActivated(object sender, EventArgs args)
        {
            NavigationManager.Navigate(typeof(ISyncManagerView));
        }

        protected void view_PersonalizedRadioActivated (object sender, EventArgs args)
        {
            // Index -1 starts the whole downloads source without picking a track.
            SelbevioPlayerFrontend.Load (Session.CurrentUser.LimitedDownloadsKey, -1, false, false);
            NavigationManager.NavigateToNowPlaying (true);
        }

        private void view_HeaderActionActivated (object sender, EventArgs args)
        {
            // limited_downloads stays null until the callback in
            // UpdateLimitedDownloadsAndHeaderImage has delivered a model.
            View.ShowContextMenu (limited_downloads, -1, null);
        }

        /// <summary>
        /// Connectivity decides which tracks are visible and whether placeholders are added, so the
        /// list is reloaded and the empty text and search visibility are applied again.
        /// </summary>
        protected void OnSessionConnectionStatusChanged(object sender, ConnectionStatusArgs args)
        {
            LoadDownloadedTracks();
            SetEmptyText();
            View.SetSearchHidden (!Session.IsSelbevioServiceAccessible);
        }

        /// <summary>
        /// Passes freshly built rows to the view's badge update instead of replacing the list
        /// through SetListItems.
        /// </summary>
        private void UpdateBadgeStates ()
        {
            View.UpdateBadgeStates (GetListItems ());
        }

        /// <summary>
        /// Unavailable, Idle and Waiting clear the syncing indicator and refresh the badges, so the
        /// badges reflect the result once syncing stops. GettingModels and Syncing only show the
        /// indicator. Unknown values are logged and leave the view unchanged.
        /// </summary>
        private void UpdateSyncState ()
        {
            var state = sync_engine.State;
            switch (state) {
                case SyncState.Unavailable:
                case SyncState.Idle:
                case SyncState.Waiting:
                    View.SetSyncing (false);
                    UpdateBadgeStates ();
                    break;
                case SyncState.GettingModels:
                case SyncState.Syncing:
                    View.SetSyncing (true);
                    break;
                default:
                    Log.Warning (TAG, "Unknown sync state: {0}", state);
                    break;
            }
        }

        /// <summary>
        /// Property names are matched as strings, and every other property is ignored.
        /// </summary>
        private void OnSyncEnginePropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Progress" || e.PropertyName == "CurrentSource") {
                UpdateBadgeStates ();
            } else if (e.PropertyName == "SyncState") {
                UpdateSyncState ();
            }
        }
    }
}
