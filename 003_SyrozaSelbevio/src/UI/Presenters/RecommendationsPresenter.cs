/*
 * Loads recommendation rows from the web service and flattens them into a single list of sources
 * for a drag-loadable recommended view, while also handing the raw rows to the view for sectioned
 * display. Which modules are requested depends on the current user's HasRecommendationsReorder
 * flag. The result callback fills the presenter's list and then forwards a result to the caller's
 * callback.
 */
using System.Collections.Generic;
using System.Linq;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class RecommendationsPresenter : ListModelPresenter<Source, IRecommendedView>
    {
        /// <summary>
        /// Caps both how many recommendations the service is asked for and how many each row
        /// contributes to the flattened list.
        /// </summary>
        private readonly int recommendations_count;

        private const string ListenedToAlbum = "ListenedToAlbum";
        private const string Stations = "Stations";
        private const string Playlists = "Playlists";
        private const string ArtistFromListenedToArtist = "ArtistFromListenedToArtist";
        private const string GenreFromListenedToArtist = "GenreFromListenedToArtist";

        public RecommendationsPresenter(IRecommendedView view, int startIndex = 0, int recommendationsCount = 4) : base(view)
        {
            recommendations_count = recommendationsCount;
            view.HeaderView.Title = Vernacular.Catalog.GetString("Recommendations");
            RefreshDragLoadState(); 
            Load();
            string emptyText = Vernacular.Catalog.GetString("We don't have any recommendations for you.");
            string emptyText2 = Vernacular.Catalog.GetString("Search for music or playlists to add to your favorites.");
            View.SetEmptyText(emptyText, emptyText2);  
        }

        protected override bool SupportsDragLoad {
            get { return true; }
        }

        private string[] Modules  
        {
            get {
                // Reads Session.CurrentUser on every call, so a signed-in user is needed whenever
                // Load runs.
                return Session.CurrentUser.HasRecommendationsReorder ?
                    new[]{  ArtistFromListenedToArtist, GenreFromListenedToArtist, ListenedToAlbum, ListenedToAlbum, Stations, Playlists } :
                    new[]{  ListenedToAlbum, ListenedToAlbum, Stations, Playlists };
            }
        }

        private ListModel<Source> GetList(List<RecommendationRow> result)
        {
            // Takes at most recommendations_count items from each row, keeping row order; for
            // example, three rows of six with a count of 4 give 12 sources.
            return new ListModel<Source>(result.Select(r => r.Recommendations.Take(recommendations_count)).SelectMany(x => x));
        }

        protected override ListModel<Source> Load(SelbevioResultCallback<ListModel<Source>> callback, int index = 0, bool useCache = false)
        {
            ListModel<Source> list = null;

            var parser = new SelbevioResultCallback<List<RecommendationRow>>(
                response => {
                var listResult = new SelbevioResult<ListModel<Source>>();
                // After disposal the view is left untouched, but the caller's callback still runs
                // with a result whose Result is unset.
                if (!Disposed)
                {
                    var success = response.Success && response.Result != null;
                    if (success)
                    {
                        list = GetList(response.Result);
                        listResult.Result = list;

                        View.SetRows(response.Result);
                    }

                    // SetList is called even when the request failed, in which case list is still
                    // null.
                    SetList(list);

                    if (list != null)
                    {
                        list.DoneLoading(true);
                    }

                    if (success)
                    {
                        View.SetSection(response.Result);
                    }
                }

                // Runs for every response whatever its outcome, so the base class is always told
                // the load finished.
                callback.Invoke(listResult);
            });

            // The fields string is passed to the service unchanged; the returned value goes
            // through the same per-row truncation as the callback result.
            return GetList(SelbevioServices.WebService.GetRecommendations(parser, Modules, recommendations_count, "icon,artists,-length,-tracks,-count,-user,Album.length,Playlist.length"));
        }

        protected override void view_ItemActivated(object sender, int index, int section, Source item)
        {
            NavigationManager.Navigate(item);
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, Source item, object userData)
        {
            View.ShowSourceMenu(item, index, userData);
        }
    }
}
