/*
 * Draws each entry of a play sequence list as a ListItemView, choosing text and image by whether
 * the entry is an artist, album, track, playlist, user or some other model.
 */
using System;

using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;

namespace Selbevio.Android.UI.Adapters
{
	public class PlaySequenceListAdapter : ModelListAdapter<ObjectModel, ListItemView> {
		public PlaySequenceListAdapter (Context context, ListModel<ObjectModel> list)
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
			var user = model as User;

			string text1 = null;
			string text2 = null;
			string text3 = null;

			// A null model is allowed: the image and all three text lines stay null.
			Uri image = model == null ? null : model.IconUri;

			if (artist != null) {
				// Artist rows drop the image and show the album count.
				image = null;
				text1 = artist.Name;
				text2 = SelbevioCatalog.GetAlbumCountString ((int) artist.AlbumCount);
			} else if (album != null) {
				text1 = album.Name;
				text2 = album.ArtistDisplayName;
				text3 = SelbevioCatalog.GetSongCountString ((int) album.Length);
			} else if (track != null) {
				// Tracks use the grid icon and the artist name, with no third line.
				image = track.GridIconUri;
				text1 = track.Name;
				text2 = track.ArtistDisplayName;
			} else if (playlist != null) {
				text1 = playlist.Name;
				text2 = SelbevioCatalog.GetPlaylistCreatorString (playlist);
				// Playlists show the creator and song count, and users show their location.
				text3 = SelbevioCatalog.GetSongCountString ((int) playlist.Length);
			} else if (user != null) {
				text1 = user.Name;
				text2 = user.Location;
			} else if (model != null) {
				text1 = model.Name;
			}

			view.SetImageUri (image);
			// Models that are not a Source pass null here.
			view.SetSource (model as Source, null, false);
			view.SetText (text1, text2, text3);
		}
	}
}
