/*
 * Shows a label's albums and artists as two sections of one list, handing typeof(Album) and
 * typeof(Artist) to the base adapter as section keys in that order. Each override branches on the
 * key type to report a size, fetch an entry, pick a header or build "more results" strings.
 * PopulateView formats each row according to the model's type.
 */
using System;
using Android.Content;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Selbevio.Android.Localization;

using Vernacular;

namespace Selbevio.Android.UI.Adapters
{
	public class LabelAdapter : MultiTypeListAdapter<Type>
	{
		private ListModel<Album> albums;
		private ListModel<Artist> artists;
		
		public LabelAdapter (Context context, ListModel<Album> albums, ListModel<Artist> artists)
			: base (context, new Type[] { typeof (Album), typeof (Artist) })
		{
			this.albums = albums;
			this.artists = artists;
			
			// Called after both lists are stored, since the overrides read them.
			SetupDisplayedResults ();
		}

		protected override void PopulateView (ObjectModel model, ListItemView view)
		{
			var album = model as Album;
			var artist = model as Artist;
			
			string text1 = null;
			string text2 = null;
			string text3 = null;

			Uri image = model.IconUri;
			
			if (album != null) {
				text1 = album.Name;
				text2 = album.ArtistDisplayName;
				text3 = Catalog.Format ("{0} - {1}", DateLocalization.GetLocalizedDate (album.ReleaseDate), SelbevioCatalog.GetSongCountString ((int) album.Length));
			} else if (artist != null) {
				text1 = artist.ArtistDisplayName;
				text2 = SelbevioCatalog.GetAlbumCountString ((int) artist.AlbumCount);
				// Artist rows show no image, only the name and album count.
				image = null;
			} else {
				text1 = model.Name;
			}
			
			view.SetImageUri (image);
			view.SetSource (model as Source, null, false);
			view.SetText (text1, text2, text3);
		}
		
		/// <summary>
		/// The title depends only on the type, and neither section gets a count description.
		/// </summary>
		protected override void GetMoreResultsStrings (Type type, long count, out string title, out string description)
		{
			title = SelbevioCatalog.GetShowMoreResultsTitle (type);
			description = null;
		}
		
		protected override long GetCountForType (Type type)
		{
			// Count and size are the same here: the loaded list length.
			return GetSizeForType (type);
		}
		
		protected override long GetSizeForType (Type type)
		{
			if (type == typeof (Album)) {
				// A null list counts as 0, and any type key other than the two shown also gives 0.
				return albums == null ? 0 : albums.Count;
			}
			if (type == typeof (Artist)) {
				return artists == null ? 0 : artists.Count;
			}

			return 0;
		}
		
		protected override ObjectModel GetObjectEntry (Type type, int offset)
		{
			if (type == typeof (Album)) {
				return albums[offset];
			}
			if (type == typeof (Artist)) {
				return artists[offset];
			}
			return null;
		}
		
		protected override string GetHeaderTitle (Type type)
		{
			if (type == typeof (Album)) {
				// Header text is title case here, unlike the artist screen's upper-case headers.
				return Catalog.GetString ("Top Albums");
			}
			if (type == typeof (Artist)) {
				return Catalog.GetString ("Top Artists");
			}
			return null;
		}
	}
}
