/*
 * Grid form of the downloads adapter, using grid item views and filling a second and third text
 * line by model type. A track shows its artist and duration, an album its artist and
 * downloaded-song count, and a playlist its creator and downloaded-song count. Any other model
 * shows only its name.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;

namespace Selbevio.Android.UI.Adapters
{
	public class DownloadsGridAdapter : DownloadsListAdapter
	{
		public DownloadsGridAdapter(Context context, ListModel<ObjectModel> list)
			: base(context, list)
		{
		}

		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new GridListItemView (this.Context, activated_listener, action_activated_listener);
		}
		
		protected override void PopulateView (ObjectModel model, ListItemView view)
		{
			// The as-casts give null on a mismatch; the checks below take the first match in the
			// order track, album, playlist.
			var track = model as Track;
			var album = model as Album;
			var playlist = model as Playlist;
			
			string artist = null;
			string duration = null;
			
			if (track != null) {
				artist = track.ArtistName;
				duration = track.DurationString;
			}
			else if (album != null) {
				artist = album.ArtistName;
				duration = album.GetDownloadedSongCountString();
			}
			else if (playlist != null) {
				artist = SelbevioCatalog.GetPlaylistCreatorString(playlist);
				duration = playlist.GetDownloadedSongCountString();
			}

			view.UpdateIconForModel (model, respond_to_sync_changes: true);
			view.SetText (model.Name, artist, duration);
			// Models that are not a Source pass null here.
			view.SetSource (model as Source, null);
		}
	}
}
