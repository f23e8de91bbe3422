/*
 * Fills an artist detail list split into categories such as top songs, albums, related artists and
 * tour dates, each read from an ArtistInfo. The base MultiTypeListAdapter is handed the category
 * keys, and these overrides answer it per category. They report how many entries exist, which
 * object sits at an offset, which header and "more results" strings apply, and how one object is
 * drawn into a ListItemView. Song and album counts come from the Artist itself, while the other
 * figures come from the lists held in the ArtistInfo.
 */
using System;
using System.Collections.Generic;
using Android.Content;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Localization;

using Vernacular;

namespace Selbevio.Android.UI.Adapters
{
	public class ArtistAdapter : MultiTypeListAdapter<ArtistViewCategory> {
		/// <summary>
		/// Artist whose totals feed the track and album counts; inside PopulateView a local
		/// variable of the same name hides it.
		/// </summary>
		readonly Artist artist;
		/// <summary>
		/// Per-category lists; any of them may be null, which the size and entry lookups treat as
		/// empty.
		/// </summary>
		readonly ArtistInfo info;
		readonly IList<ArtistViewCategory> keys;
		
		public ArtistAdapter (Context context, Artist artist, ArtistInfo info, IList<ArtistViewCategory> keys)
			: base (context, keys)
		{
			this.artist = artist;
			this.info = info;
			this.keys = keys;

			// Runs last, once artist, info and keys are assigned, because the overrides below read
			// those fields.
			SetupDisplayedResults ();
		}
		
		/// <summary>
		/// Picks the three text lines and the image by the model's runtime type; an album, for
		/// example, gets its name, its artist, and "release date - song count", while an artist
		/// gets its album count and no image.
		/// </summary>
		protected override void PopulateView (ObjectModel model, ListItemView view)
		{
			var album = model as Album;
			var track = model as Track;
			var artist = model as Artist;
			var live_event = model as LiveEvent;
			
			string text1 = null;
			string text2 = null;
			string text3 = null;
			// Null unless the model is a Source; it is passed to SetSource either way.
			var source = model as Source;

			Uri image = model.IconUri;
			
			if (album != null) {
				text1 = album.Name;
				text2 = album.ArtistDisplayName;
				text3 = Catalog.Format ("{0} - {1}", DateLocalization.GetLocalizedDate (album.ReleaseDate), SelbevioCatalog.GetSongCountString ((int) album.Length));
			} else if (track != null) {
				text1 = track.Name;
				text2 = track.AlbumName;
				text3 = track.GetTertiaryText (true);
				// Tracks use the grid icon instead of the default IconUri.
				image = track.GridIconUri;
			} else if (artist != null) {
				text1 = artist.ArtistDisplayName;
				text2 = SelbevioCatalog.GetAlbumCountString ((int) artist.AlbumCount);
				image = null;
			} else if (live_event != null) {
				text1 = live_event.LocalStartDate.ToLongDateString ();
				text2 = Catalog.Format(Catalog.GetString("{0}, {1}", "{0} is a venue and {1} is a city"), live_event.Venue, live_event.Location);
				
				// Live events have no third line; the icon shows text built from the start date,
				// and only live events pass true to SetSource.
				view.SetLiveEventIconText (live_event.LocalStartDate);
			} else {
				text1 = model.Name;
			}
			
			view.SetSource (source, null, live_event != null);
			view.SetImageUri (image);
			view.SetText (text1, text2, text3);
		}
		
		/// <summary>
		/// Song, album and tour categories get a count-based description, the three artist-list
		/// categories share the Artist title with no description, and any other value yields null
		/// for both.
		/// </summary>
		protected override void GetMoreResultsStrings (ArtistViewCategory type, long count, out string title, out string description)
		{
			switch (type.Value) {
			case ArtistViewCategory.ValueType.Albums:
				title = SelbevioCatalog.GetShowMoreResultsTitle (typeof (Album));
				description = SelbevioCatalog.GetAlbumCountString ((int) count);
				break;
			case ArtistViewCategory.ValueType.Tracks:
				title = SelbevioCatalog.GetShowMoreResultsTitle (typeof (Track));
				description = SelbevioCatalog.GetSongCountString ((int) count);
				break;
			case ArtistViewCategory.ValueType.Influential:
			case ArtistViewCategory.ValueType.Influenced:
			case ArtistViewCategory.ValueType.Related:
				title = SelbevioCatalog.GetShowMoreResultsTitle (typeof (Artist));
				description = null;
				break;
			case ArtistViewCategory.ValueType.LiveEvent:
				title = SelbevioCatalog.GetShowMoreResultsTitle (typeof (LiveEvent));
				description = SelbevioCatalog.GetLiveEventsCountString ((int) count);
				break;
			default:
				title = null;
				description = null;
				break;
			}
		}
		
		/// <summary>
		/// Tracks and Albums report the artist's totals, which can exceed what info holds; an
		/// artist with 120 tracks and 10 loaded returns 120 here but 10 from GetSizeForType. Other
		/// categories return the loaded size.
		/// </summary>
		protected override long GetCountForType (ArtistViewCategory type)
		{
			switch (type.Value) {
			case ArtistViewCategory.ValueType.Tracks:
				return artist.Length;
			case ArtistViewCategory.ValueType.Albums:
				return artist.AlbumCount;
			default:
				return GetSizeForType (type);
			}
		}
		
		/// <summary>
		/// Number of entries loaded in info for the category; a null list or an unlisted category
		/// gives 0.
		/// </summary>
		protected override long GetSizeForType (ArtistViewCategory type)
		{
			switch (type.Value) {
			case ArtistViewCategory.ValueType.Tracks:
				return info.Tracks == null ? 0 : info.Tracks.Count;
			case ArtistViewCategory.ValueType.Albums:
				return info.Albums == null ? 0 : info.Albums.Count;
			case ArtistViewCategory.ValueType.Influenced:
				return info.Influenced == null ? 0 : info.Influenced.Count;
			case ArtistViewCategory.ValueType.Influential:
				return info.Influential == null ? 0 : info.Influential.Count;
			case ArtistViewCategory.ValueType.Related:
				return info.Related == null ? 0 : info.Related.Count;
			case ArtistViewCategory.ValueType.LiveEvent:
				return info.LiveEvents == null ? 0 : info.LiveEvents.Count;
			}
			return 0;
		}
		
		/// <summary>
		/// Indexes the category's list directly; a null list gives null, and offset must lie within
		/// that list.
		/// </summary>
		protected override ObjectModel GetObjectEntry (ArtistViewCategory type, int offset)
		{
			switch (type.Value) {
			case ArtistViewCategory.ValueType.Tracks:
				return info.Tracks == null ? null : info.Tracks[offset];
			case ArtistViewCategory.ValueType.Albums:
				return info.Albums == null ? null : info.Albums[offset];
			case ArtistViewCategory.ValueType.Influenced:
				return info.Influenced == null ? null : info.Influenced[offset];
			case ArtistViewCategory.ValueType.Influential:
				return info.Influential == null ? null : info.Influential[offset];
			case ArtistViewCategory.ValueType.Related:
				return info.Related == null ? null : info.Related[offset];
			case ArtistViewCategory.ValueType.LiveEvent:
				return info.LiveEvents == null ? null : info.LiveEvents[offset];
			}
			
			return null;
		}

		protected override string GetHeaderTitle (ArtistViewCategory type)
		{
			switch (type.Value) {
			case ArtistViewCategory.ValueType.Tracks:
				return Catalog.GetString ("TOP SONGS");
			case ArtistViewCategory.ValueType.Albums:
				return Catalog.GetString ("TOP ALBUMS");
			case ArtistViewCategory.ValueType.Influenced:
				return Catalog.GetString ("INFLUENCED");
			case ArtistViewCategory.ValueType.Influential:
				// Influential maps to "INSPIRED BY", while Influenced maps to "INFLUENCED".
				return Catalog.GetString ("INSPIRED BY");
			case ArtistViewCategory.ValueType.Related:
				return Catalog.GetString ("SIMILAR ARTISTS");
			case ArtistViewCategory.ValueType.LiveEvent:
				return Catalog.GetString ("TOUR DATES");
			}
			
			return null;
		}
	}
}
