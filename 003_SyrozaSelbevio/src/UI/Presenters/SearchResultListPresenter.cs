/*
 * Runs a search for one object type and shows the results in a list view, with a play button and
 * per-item menus. When the service is reachable, Load queries the web service page by page using
 * the given start index and count. Otherwise it returns synced offline results for Track, Artist,
 * Album or Playlist, or all synced objects for any other type. Scroll loading is enabled only
 * while online, and item activation behaves differently online and offline.
 */
using System;
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    /// <summary>
    /// Provides presentation logic for the ISearchResultListView.
    /// Loads the query and adds search results to the view.
    /// </summary>
    public class SearchResultListPresenter : ListModelPresenter<ObjectModel, ISearchResultListView>
    {
        #region Properties
        string type;
        string query;
        /// <summary>
        /// Page size sent to the web search; the offline queries do not use it.
        /// </summary>
        int count;

        bool NavigateToStations {
            get;
            set;
        }
        #endregion

        public SearchResultListPresenter(ISearchResultListView view, string type, string query, int count = 10, bool navigateToStations = true) : base(view)
        {
            this.type = type;
            this.query = query;
            this.count = count;
            NavigateToStations = navigateToStations;
            view.HeaderView.Title = Vernacular.Catalog.Format("Results for \"{0}\"", query);
            // Subscribed before Load; Dispose removes this handler before base disposal.
            view.PlayButtonClicked += view_ItemPlayButtonClick;
            Load();
        }

        public override void Dispose()
        {
            View.PlayButtonClicked -= view_ItemPlayButtonClick;
            base.Dispose();
        }

        protected override ListModel<ObjectModel> Load(SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, bool useCache = false)
        {
            // Online results are delivered through callback, while the offline branches return
            // their synced list directly and ignore index.
            if (Session.IsSelbevioServiceAccessible) {
                return SelbevioServices.WebService.Search(callback, query, new [] { type }, null, index, count);	
            }

            if (type == "Track") {
                return Session.ObjectModels.Offline.Queries.GetSyncedTracksForQuery(query);
            }

            if (type == "Artist") {
                return Session.ObjectModels.Offline.Queries.GetSyncedArtistsForQuery(query);
            }

            if (type == "Album") {
                return Session.ObjectModels.Offline.Queries.GetSyncedAlbumsForQuery(query);
            }

            if (type == "Playlist") {
                return Session.ObjectModels.Offline.Queries.GetSyncedPlaylistsForQuery(query);
            }

            // Any type not matched above falls back to searching all synced objects.
            return Session.ObjectModels.Offline.Queries.GetSyncedObjectsForQuery(query);
        }

        protected override void view_ItemActivated(object sender, int index, int section, ObjectModel item)
        {
            if (Session.IsSelbevioServiceAccessible) {
                // Station searches either start or open the station, as NavigateToStations
                // decides.
                if (View.IsStationSearch) {
                    SearchResultsPresenter.StartOrNavigateToStation(item, NavigateToStations);
                }
                else if (item is Track && (item as Track).IsPlayableFromSearch()) {
                    // A playable track opens its album's source list ("a" type) with the track
                    // marked as selected, instead of opening the track itself.
                    var extras = new Dictionary<string, string> {
                        { NavigationManager.EXTRAS_KEY, (item as Track).AlbumKey },
                        { NavigationManager.EXTRAS_TYPE, "a" },
                        { NavigationManager.EXTRAS_SELECTED_KEY, item.ObjectKey }
                    };
                    NavigationManager.Navigate (typeof(ISourceListView), null, extras);
                }
                else {
                    NavigationManager.Navigate(item, null);
                }
            }
            else {
                // Offline, navigation is limited to synced content for every item type.
                var extras = new Dictionary<string, string> {
                    { NavigationManager.EXTRAS_SYNCED_ONLY, Boolean.TrueString }
                };
                NavigationManager.Navigate(item, extras);
            } 
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, ObjectModel item, object userData)
        {
            // Items that are not a Source reach the menu as null.
            View.ShowSourceMenu(item as Source, index, userData);
        }

        protected void view_ItemPlayButtonClick (object sender, object source)
        {
            // Only Source instances are played; other objects are ignored.
            var track = source as Source;
            if (track != null) {
                NavigationManager.Play(track);
            }
        }

        protected override bool SupportsScrollLoad
        {
            // Re-evaluated on each read, so going offline stops further paging.
            get { return Session.IsSelbevioServiceAccessible; }
        }
    }
}
