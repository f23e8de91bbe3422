/*
 * Lists sources for syncing as ListItemViews that show the icon, the name and a secondary line
 * from GetSecondary; the third line is always null.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;

namespace Selbevio.Android.UI.Adapters
{
	public class SyncListAdapter : ModelListAdapter<Source, ListItemView> {
		public SyncListAdapter (Context context, ListModel<Source> list)
			: base (context, list)
		{
		}

		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new ListItemView (Context, activated_listener, action_activated_listener);
		}
		
		protected override void PopulateView (Source model, ListItemView view)
		{
			view.SetImageUri (model.IconUri);
			view.SetText (model.Name, GetSecondary (model), null);
			view.SetSource (model, null, false);
		}
		
		/// <summary>
		/// Tracks and albums give the artist name, playlists give the creator string, and any other
		/// source gives null.
		/// </summary>
		private string GetSecondary (Source source)
		{
			var track = source as Track;
			var album = source as Album;
			var playlist = source as Playlist;
			
			if (track != null) {
				return track.ArtistName;
			} else if (album != null) {
				return album.ArtistName;
			} else if (playlist != null) {
				return SelbevioCatalog.GetPlaylistCreatorString (playlist);
			}
			
			return null;
		}
	}
}
