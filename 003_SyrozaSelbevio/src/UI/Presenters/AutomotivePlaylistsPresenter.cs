/*
 * Lists the current user's owned playlists on the car display and opens a playlist when it is
 * tapped.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters {
	public class AutomotivePlaylistsPresenter : ListModelPresenter<Playlist, IPlaylistsView> {

		public AutomotivePlaylistsPresenter (IPlaylistsView view) : base (view, false) {
			View.SetEmptyText(Vernacular.Catalog.GetString("Create or favorite a playlist on the [product_name] mobile app."), null);
			Load ();
		}

		protected override ListModel<Playlist> Load (SelbevioResultCallback<ListModel<Playlist>> callback, int index = 0, bool useCache = false) {
			// Fetches up to 50 owned playlists starting at the requested index.
			return SelbevioServices.WebService.GetUserPlaylists (callback, Session.CurrentUser, GetUserPlaylists_Kind.Owned, null, index, 50, null, true);
		}

		protected override void view_ItemActivated (object sender, int index, int section, Playlist item) {
			NavigationManager.Navigate (item);
		}

		/// <summary>
		/// Item actions are ignored; only a tap does anything.
		/// </summary>
		protected override void view_ItemActionActivated (object sender, int index, int section, Playlist item, object userData) {
		}
	}
}
