/*
 * Draws chart entries, which may be artists, albums, tracks, playlists or other models, as
 * ListItemViews with up to three lines chosen by model type.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;

namespace Selbevio.Android.UI.Adapters
{
	public class TopChartsListAdapter : ModelListAdapter<ObjectModel, ListItemView> {
		public TopChartsListAdapter (Context context, ListModel<ObjectModel> list)
			: base (context, list)
		{
		}

		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new ListItemView (Context, activated_listener, action_activated_listener);
		}
		
		protected override void PopulateView (ObjectModel model, ListItemView view)
		{
			var artist = model as Artist;
			var album = model as Album;
			var track = model as Track;
			var playlist = model as Playlist;

			string text1 = null;
			string text2 = null;
			string text3 = null;

			if (artist != null) {
				text1 = artist.Name;
				// Artist rows show the album count, and album rows add their song count as a third
				// line.
				text2 = SelbevioCatalog.GetAlbumCountString ((int)artist.AlbumCount);
			} else if (album != null) {
				text1 = album.Name;
				text2 = album.ArtistName;
				text3 = SelbevioCatalog.GetSongCountString ((int) album.Length);
			} else if (track != null) {
				text1 = track.Name;
				text2 = track.ArtistName;
				// Tracks show the artist and then the album name.
				text3 = track.AlbumName;
			} else if (playlist != null) {
				text1 = playlist.Name;
				text2 = SelbevioCatalog.GetPlaylistCreatorString (playlist);
				text3 = SelbevioCatalog.GetSongCountString ((int) playlist.Length);
			} else {
				// Other models show only their name; model is dereferenced here and below, so it
				// must not be null.
				text1 = model.Name;
			}
			
			view.SetImageUri (model.IconUri);
			// Models that are not a Source pass null here.
			view.SetSource (model as Source, null, false);
			view.SetText (text1, text2, text3);
		}
	}
}
