/*
 * Shows playlists in a grid: CreatePresenters passes a key from the fragment arguments, with this
 * fragment as the view, to an AlbumPlaylistsPresenter, and CreateAdapter binds the list model to
 * the host activity.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
    public class AlbumPlaylistsFragment : BaseGridModelFragment<PlaylistsListAdapter, Playlist, Selbevio.Android.UI.ListItemView>, IAlbumPlaylistsView
    {
    protected override void CreatePresenters (global::Android.OS.Bundle savedInstanceState)
    {
      base.CreatePresenters (savedInstanceState);
      // Without an arguments bundle the key is null, and it still reaches the presenter.
      var user_key = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_KEY);
      AddPresenter (() => new AlbumPlaylistsPresenter (this, user_key));
    }

    protected override PlaylistsListAdapter CreateAdapter (ListModel<Playlist> list)
    {
      return new PlaylistsListAdapter (Activity, list);
    }
    }
}
