/*
 * Runs a search for the car display. While the service is reachable it queries the web service in
 * pages, and while offline it searches locally synced albums, tracks and playlists. The header
 * text and the target of a tap both depend on connectivity, and the header is refreshed on every
 * connection change.
 */
using System.Collections.Generic;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net.Secret;
using System.Linq;

namespace Syroza.Selbevio.UI.Presenters {
	public class AutomotiveSearchResultListPresenter : ListModelPresenter<ObjectModel, ISearchResultListView> {
		
		string search_query;
		int request_count;
		
		/// <summary>
		/// Offline search covers only these types, the ones that can be synced to the device.
		/// </summary>
		string[] offlineTypes = { "Album", "Track", "Playlist" };
		
		/// <summary>
		/// count sets the page size of each online search request; the header and empty text are
		/// set before the first Load so the view is labelled before results arrive.
		/// </summary>
		public AutomotiveSearchResultListPresenter (IAutomotiveSearchResultListView view, string query, int count = 10, bool navigateToStations = true) : base (view, false)
		{
			search_query = query;
			request_count = count;
			NavigateToStations = navigateToStations;
			Session.ConnectionStatusChanged += HandleConnectionStatusChanged;
			UpdateViewHeader ();
			View.SetEmptyText(Vernacular.Catalog.GetString("There are no results that match your search."), null);
			Load ();
		}
		
		bool NavigateToStations { get; set; }

		public override void Dispose ()
		{
			Session.ConnectionStatusChanged -= HandleConnectionStatusChanged;
			base.Dispose ();
		}

		private void HandleConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			UpdateViewHeader ();
		}

		/// <summary>
		/// The header gets the query in quotes, with an "Offline" prefix when the service is
		/// unreachable.
		/// </summary>
		private void UpdateViewHeader ()
		{
			var v = View as IAutomotiveSearchResultListView;
			if (v != null) {
				v.HeaderText = Session.IsSelbevioServiceAccessible ?
					Vernacular.Catalog.Format("Search results for \"{0}\"", search_query) :
					Vernacular.Catalog.Format("Offline search results for \"{0}\"", search_query);
			}
		}

		/// <summary>
		/// Online searches are paged by index and request_count, while the offline query gets no
		/// index and returns a single result list.
		/// </summary>
		protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, bool useCache = false)
		{
			if (Session.IsSelbevioServiceAccessible) {
				return SelbevioServices.WebService.Search (callback, search_query, GetTypes (), null, index, request_count);
			} else {
				return Session.ObjectModels.Offline.Queries.GetSyncedObjectsForQuery (search_query, offlineTypes);
			}
		}
		
		/// <summary>
		/// Online searches cover five types, plus LiveRadioStream only for users with live radio
		/// available.
		/// </summary>
		private string[] GetTypes ()
		{
			var list = new List<string> {"Album", "Track", "Playlist", "PlaylistStation", "MusicGenre" };
			if (Session.CurrentUser != null && Session.CurrentUser.SelbevioLiveAvailable) {
				list.Add("LiveRadioStream");
			}
			
			return list.ToArray();
		}

		/// <summary>
		/// While offline, navigation passes the synced-only extra so the opened item shows only its
		/// locally synced content.
		/// </summary>
		protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item) {
			if (Session.IsSelbevioServiceAccessible) {
				NavigationManager.Navigate (item);
			} else {
				var extrasDict = new Dictionary<string, string> { { NavigationManager.EXTRAS_SYNCED_ONLY, bool.TrueString } };
				NavigationManager.Navigate (item, extrasDict);
			}
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData) {
			View.ShowSourceMenu (item as Source, index, userData);
		}
		
		/// <summary>
		/// Scroll loading of more pages is on only while online, matching the paged online search
		/// path in Load.
		/// </summary>
		protected override bool SupportsScrollLoad {
			get { return Session.IsSelbevioServiceAccessible; }
		}
	}
}
