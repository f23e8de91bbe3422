/*
 * Shows the playlists that contain one album, fetched in pages of 10 starting at the index the
 * base requests, with scroll loading enabled. The useCache argument is not passed on. Tapping a
 * playlist navigates to it, and its action shows the source menu for that playlist at its index,
 * with the sender as the menu's extra data.
 */
namespace Syroza.Selbevio.UI.Presenters
{
    using Vernacular;
    using Syroza.Data;
    using Syroza.Selbevio.Net;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.UI.Views;
    using Syroza.Selbevio.Data.Models;

    public class AlbumPlaylistsPresenter : ListModelPresenter<Playlist, IAlbumPlaylistsView>
    {
        private ObjectKey album_key;

        public AlbumPlaylistsPresenter (IAlbumPlaylistsView view, ObjectKey albumKey) : base (view)
        {
            View.HeaderView.Title = Catalog.GetString ("Playlists");
            this.album_key = albumKey;

            Load ();
        }

        protected override ListModel<Playlist> Load (SelbevioResultCallback<ListModel<Playlist>> callback, int index, bool useCache)
        {
            return SelbevioServices.WebService.GetPlaylistsContainingAlbum (callback, album_key, index, 10);
        }

        protected override bool SupportsScrollLoad {
            get { return true; }
        }

        protected override void view_ItemActivated (object sender, int index, int section, Playlist item)
        {
            NavigationManager.Navigate (item);
        }

        protected override void view_ItemActionActivated (object sender, int index, int section, Playlist item, object userData)
        {
            View.ShowSourceMenu (item, index, sender);
        }
    }
}
