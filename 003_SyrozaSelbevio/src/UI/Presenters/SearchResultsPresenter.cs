/*
 * Runs a search for a query string and feeds the results to a scoped list view, choosing between
 * the web search service and offline synced-content queries depending on whether the service is
 * reachable. The constructor and the view's UpdatedQuery event set the query, and scope changes
 * and connection-status changes swap the type list and rerun the search. Load stores the base
 * class's callback and start index so that every later DoSearch call reuses them. SetList can play
 * or open the first result when the presenter was created with play-on-load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hyena;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SearchResultsPresenter: ListModelScopePresenter<ObjectModel, ISearchResultsView>
	{
		private const string TAG = "SearchResultsPresenter";
		/// <summary>
		/// Empty or null means no search has run yet, so scope and connection changes skip
		/// re-querying.
		/// </summary>
		private string query;
		private bool play_on_load;
		/// <summary>
		/// Passed straight to the web search as the result count; null leaves it to the service.
		/// </summary>
		private int? count;
		/// <summary>
		/// Type names sent to the search; replaced on every scope change and read by DoSearch and
		/// PlayFirstResult.
		/// </summary>
		private string[] query_types;
		/// <summary>
		/// Captured in Load so that searches started outside Load deliver to the same callback.
		/// </summary>
		private SelbevioResultCallback<ListModel<ObjectModel>> query_callback;
		private int query_start_index;
		public SearchResultsPresenter (string query, bool playOnLoad, ISearchResultsView view, int? count = null,
			string[] queryTypes = null, bool navigateToStations = true) : base (view, false)
		{
			Log.Info(TAG, "Showing results for {0}", query);
		    string title;
		    string message;
            SelbevioCatalog.GetSearchResultsEmptyText (Session.CurrentUser.LanguageGender, 
		        out title, out message);
			view.SetEmptyText (title, message);

			Session.ConnectionStatusChanged += session_ConnectionStatusChanged;
			view.UpdatedQuery += UpdateQuery;
			view.PlayButtonClicked += view_ItemPlayButtonClick;
			current_scope = ScopeAction.All;
		    // These fields are assigned before InitScope and UpdateQuery because the search
		    // started by UpdateQuery reads query_types and count.
		    query_types = queryTypes != null
		        ? queryTypes
		        : GetQueryTypes();
		    this.count = count;
			NavigateToStations = navigateToStations;
            // Init Scope with All
            InitScope (ScopeAction.All);

			if (!string.IsNullOrEmpty (query))
				UpdateQuery (query, playOnLoad);
		}

		ScopeAction current_scope;
		protected override ScopeAction CurrentScope { get { return current_scope; } }

		bool NavigateToStations { get; set; }

		/// <summary>
		/// Default type list for the All scope; LiveRadioStream is appended only when a current
		/// user exists and has the live feature.
		/// </summary>
		string[] GetQueryTypes ()
		{
			var types = new List<string> { "Album", "Artist", "Label", "Playlist", "Track", "User", "MusicGenre", 
                "PlaylistStation" };
		    if (Session.CurrentUser != null && Session.CurrentUser.SelbevioLiveAvailable)
		        types.Add ("LiveRadioStream");
			return types.ToArray ();
		}

		/// <summary>
		/// Detaches the three handlers attached in the constructor so the session no longer calls
		/// into a disposed presenter.
		/// </summary>
		public override void Dispose ()
		{
			Session.ConnectionStatusChanged -= session_ConnectionStatusChanged;
			View.UpdatedQuery -= UpdateQuery;
			View.PlayButtonClicked -= view_ItemPlayButtonClick;
			
			base.Dispose ();
		}

		private void session_ConnectionStatusChanged(object sender, ConnectionStatusArgs args)
		{
			// The session event can still arrive after disposal, and the view must not be touched
			// then.
			if (Disposed)
				return;

			// The header's scope buttons switch between the eight online scopes and the five
			// offline ones, with All selected.
			if (Session.IsSelbevioServiceAccessible)
				View.HeaderView.RegisterScopeButton (Scopes, ScopeAction.All);
			else
				View.HeaderView.RegisterScopeButton (OfflineScopes, ScopeAction.All);

			if (!string.IsNullOrEmpty (query))
				SetList (DoSearch ());
		}

		/// <summary>
		/// Both the constructor and the view's UpdatedQuery event call this; it stores the query
		/// before calling the base Load so the search sees the new text.
		/// </summary>
		private void UpdateQuery (string query, bool playOnLoad)
		{
			this.query = query;
			play_on_load = playOnLoad;
			Load ();
			View.HeaderView.Title = SelbevioCatalog.GetSearchResultsTitle (query);
		}

		protected void Loaded ()
		{
		}

		/// <summary>
		/// Cancel is called before each search. Online results arrive through query_callback, while
		/// offline results are returned directly as a synced-content list.
		/// </summary>
		protected ListModel<ObjectModel> DoSearch ()
		{
			Cancel ();

			if (Session.IsSelbevioServiceAccessible) {
				// For a station search with the All types this yields
				// "tasteProfileKey,Artist.albumCount"; for a plain search the extras become
				// ",Artist.albumCount".
				var extras = View.IsStationSearch ? "tasteProfileKey" : string.Empty;
                if ((query_types.Length == 1 && query_types[0] == "Artist") || query_types.Length > 1)
					extras += ",Artist.albumCount";
                return SelbevioServices.WebService.Search (query_callback, query, query_types, null, query_start_index, count, extras);

			} else {
				// Offline, only a single Track, Artist, Album or Playlist type gets a dedicated
				// query, matching OfflineScopes; every other type or mix falls back to the general
				// synced-object query with no type filter.
				if (query_types.Length == 1) {
					if (query_types[0] == "Track")
						return Session.ObjectModels.Offline.Queries.GetSyncedTracksForQuery (query);
					if (query_types[0] == "Artist")
						return Session.ObjectModels.Offline.Queries.GetSyncedArtistsForQuery (query);
					if (query_types[0] == "Album")
						return Session.ObjectModels.Offline.Queries.GetSyncedAlbumsForQuery (query);
					if (query_types[0] == "Playlist")
						return Session.ObjectModels.Offline.Queries.GetSyncedPlaylistsForQuery (query);
					return Session.ObjectModels.Offline.Queries.GetSyncedObjectsForQuery (query, null);

				} else {
					return Session.ObjectModels.Offline.Queries.GetSyncedObjectsForQuery (query, null);
				}
			}
		}

		/// <summary>
		/// The callback and index come from the base class, including scroll loads, since
		/// SupportsScrollLoad is true; they are kept so scope and connection changes reuse the last
		/// values.
		/// </summary>
		protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, bool useCache = false)
		{
            query_callback = callback;
            query_start_index = index;
			
			return DoSearch ();
		}

    protected override void view_ScopeChanged(ScopeAction scope)
    {
        switch (scope)
        {
            // All always lists LiveRadioStream here; the filter below removes it when the current
            // user lacks the live feature.
            case ScopeAction.All:
                query_types = new[]
                {
                    "Album", "Artist", "Label", "Playlist",
                    "Track", "User", "MusicGenre", "PlaylistStation",
                    "LiveRadioStream"
                };
                break;
            case ScopeAction.Artists:
                query_types = new[] { "Artist" };
                break;
            case ScopeAction.Tracks:
                query_types = new[] { "Track" };
                break;
            case ScopeAction.Playlists:
                query_types = new[] { "Playlist" };
                break;
            case ScopeAction.Albums:
                query_types = new[] { "Album" };
                break;
            case ScopeAction.People:
                query_types = new[] { "User" };
                break;
            case ScopeAction.Stations:
                query_types = new[] { "MusicGenre", "LiveRadioStream", "PlaylistStation" };
                break;
            case ScopeAction.Labels:
            default:
                query_types = new[] { "Label" };
                break;
        }

        // If there is no current user, LiveRadioStream is kept.
        if (Session.CurrentUser != null && !Session.CurrentUser.SelbevioLiveAvailable)
        {
            query_types = query_types.Where(type => type != "LiveRadioStream").ToArray();
        }

        current_scope = scope;
        // Without a query, only the view's selected scope is updated, and the base handler is not
        // called.
        if (!string.IsNullOrEmpty(query))
        {
            SetList(DoSearch());
            base.view_ScopeChanged(scope);
        }
        else
            View.SetCurrentScope(scope);
    }

    /// <summary>
    /// Offline, every item opens with the synced-only extra. Online, a playable track opens its
    /// album's source list with the track preselected ("a" as the type), station searches start or
    /// open the station, and other sources may play directly.
    /// </summary>
    protected override void view_ItemActivated(object sender, int index, int section, ObjectModel item)
    {
        if (Session.IsSelbevioServiceAccessible)
        {
            var track = item as Track;
            if (track != null && track.IsPlayableFromSearch())
            {
                NavigationManager.Navigate(typeof(ISourceListView), null,
                    new Dictionary<string, string>(3)
                    {
                        { NavigationManager.EXTRAS_KEY, track.AlbumKey },
                        { NavigationManager.EXTRAS_TYPE, "a" },
                        { NavigationManager.EXTRAS_SELECTED_KEY, track.ObjectKey }
                    });
            }
            else if (View.IsStationSearch)
            {
                StartOrNavigateToStation(item, NavigateToStations);
            }
            else
            {
                var source = item as Source;
                if (source != null && source.ShouldNavigateOrPlayOnSelected())
                {
                    NavigationManager.NavigateToOrPlaySource(item, NavigateToStations);
                }
                else
                {
                    NavigationManager.Navigate(item);
                }
            }
        }
        else
        {
            var extraValues = new Dictionary<string, string>()
            {
                { NavigationManager.EXTRAS_SYNCED_ONLY, bool.TrueString}
            };
            NavigationManager.Navigate(item, extraValues);
        }
    }

    protected void view_ItemPlayButtonClick(object sender, object source)
    {
        var siurce = source as Source;
        if (siurce != null)
        {
            NavigationManager.Play(siurce);
        }
    }

    /// <summary>
    /// Public and static so it can be called without an instance; a null model is logged and
    /// ignored.
    /// </summary>
    public static void StartOrNavigateToStation(ObjectModel model, bool canNavigate)
    {
        if (model == null) {
            Log.Warning(TAG, "StartOrNavigateToStation called with null - returning");
            return;
        }

        NavigationManager.NavigateToOrPlaySource(model, canNavigate);

    }

    protected override void SetList(ListModel<ObjectModel> list, Source headerSource = null)
    {
        // play_on_load stays set until UpdateQuery runs again, so every non-empty SetList until
        // then, including those after scope or connection changes, also calls PlayFirstResult.
        if(play_on_load && list.Count != 0)
        {
            PlayFirstResult(list);
        }

        base.SetList(list, headerSource);
    }

    /// <summary>
    /// Nothing happens when every query type is "User", as in the People scope, or when the first
    /// item is not a Source. A track is opened directly; for anything else, the artist's top-songs
    /// key or the item's own key is fetched with "tracks" and the first returned source is opened.
    /// </summary>
    private void PlayFirstResult(ListModel<ObjectModel> list)
    {
        var first_type = query_types.FirstOrDefault(value => value != "User");
        if(first_type == null)
        {
            return;
        }

        var model = list.First() as Source;
        if (model != null)
        {
            var source = model as Source;

			if(source is Track) {
                NavigationManager.Navigate(source);
				return;
			}

            var keys = new List<ObjectKey>(1);

            var artist = source as Artist;
            if (artist != null && !string.IsNullOrEmpty(artist.TopSongsKey))
            {
                keys.Add(artist.TopSongsKey);
            }
            else
            {
                keys.Add(source.ObjectKey);
            }

            SelbevioServices.WebService.Get<Source>(
                keys,
                "tracks",
                response =>
                {
                    if (response != null && response.Success)
                    {
                        // Only the first element of the response is used, and a failed or null
                        // response is dropped without notice.
                        NavigationManager.Navigate(response.Result[0]);
                    }
                });
        }
    }

    protected override void view_ItemActionActivated(object sender, int index, int section, ObjectModel item,
        object userData)
    {
        View.ShowSourceMenu(item as Source, index, userData);
    }

    private void view_MoreActivated(object sender, Type type)
    {
        var extras = new Dictionary<string, string>
        {
            {NavigationManager.EXTRAS_TYPE, type.Name},
            {NavigationManager.EXTRAS_QUERY, query}
        };
        if (View.IsStationSearch)
        {
            extras[NavigationManager.EXTRAS_IS_STATION_SEARCH] = bool.TrueString;
        }
        NavigationManager.Navigate(typeof(ISearchResultListView), extras);
    }

    /// <summary>
    /// A new list on each read; the order is the order the scope buttons are registered in.
    /// </summary>
    protected override System.Collections.Generic.IList<ScopeAction> Scopes
    {
        get
        {
            return new List<ScopeAction>
            {
                ScopeAction.All, 
                ScopeAction.Artists, 
                ScopeAction.Albums,
                ScopeAction.Tracks,
                ScopeAction.Stations,
                ScopeAction.Playlists,
                ScopeAction.People,
                ScopeAction.Labels
            };
        }
    }

    /// <summary>
    /// Limited to the scopes that DoSearch's offline branch can answer with a typed query, plus
    /// All.
    /// </summary>
    protected override System.Collections.Generic.IList<ScopeAction> OfflineScopes
    {
        get
        {
            return new List<ScopeAction>
            {
                ScopeAction.All, 
                ScopeAction.Artists, 
                ScopeAction.Albums,
                ScopeAction.Tracks,
                ScopeAction.Playlists
            };
        }
    }

    private string GetScopeString() {
        return SelbevioCatalog.GetScopeActionTitle(View.HeaderView.CurrentScope);
    }

    protected override bool SupportsScrollLoad {
        get {
            return true;
        }
    }
}

}
