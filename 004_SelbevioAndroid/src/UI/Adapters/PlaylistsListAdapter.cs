/*
 * Fills grid cells for a list of playlists, each showing the playlist name, its owner's name, its
 * song count and its icon.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Selbevio.Android.UI;

using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters {
	public class PlaylistsListAdapter : ModelListAdapter <Playlist, ListItemView> {
		
		public PlaylistsListAdapter (Context context, ListModel <Playlist> list) : base (context, list)
		{
			
		}
		
		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			// The declared type is ListItemView, but a GridListItemView is returned, so
			// BaseListAdapter.GetView sizes it as a grid cell from the parent's columns.
			return new GridListItemView (Context, activated_listener, action_activated_listener);
		}
		
		protected override void PopulateView (Playlist playlist, ListItemView view)
		{
			view.SetSource (playlist);
			view.SetImageUri (playlist.IconUri);
			view.SetText (playlist.Name, playlist.OwnerName, SelbevioCatalog.GetSongCountString ((int) playlist.Length));
		}
	}
}
