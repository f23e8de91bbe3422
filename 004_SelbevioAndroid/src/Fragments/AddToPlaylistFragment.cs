/*
 * Lists playlist groups so the user can pick where to add a track. The track key comes from the
 * fragment arguments and goes to an AddToPlaylistPresenter. The presenter then calls SetPlaylists,
 * which replaces the adapter outright on each call.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Vernacular;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
namespace Selbevio.Android.Fragments
{
    public class AddToPlaylistFragment :
        BaseListFragment<AddToPlaylistAdapter, Playlist, ListItemView>,
        IAddToPlaylistView
    {
        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            // Null when no arguments bundle was supplied.
            var track_key = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_KEY);
            AddPresenter<AddToPlaylistPresenter>(() => new AddToPlaylistPresenter(track_key, this));
        }

        public void SetPlaylists(System.Collections.Generic.IList<PlaylistGroup> groups)
        {
            Adapter = new AddToPlaylistAdapter(Activity, groups);
        }
    }
}
