using Android.Content;
using Android.Net;
using Syroza.Selbevio.Data;
using Syroza.Util;

namespace Selbevio.Android.Util
{
	/// <summary>
	/// This is a helper class to generate the Android Intent to share content for Selbevio sources.
	/// 
	/// Things to note:
	///  - We include short Selbevio URLs for music sources to take advantage of application deep linking.
	///  - We include a number of EXTRA_* fields for apps to grab data from.
	///  - We provide some fields to inform third-party apps that handle the intent about what type of
	///    content we're sending. This allows people to create applications that handle certain types of
	///    content differently.
	///  - The message text is the short URL, so the user can send the link in non-smart messaging clients.
	/// </summary>
	public static class AndroidShareHelper
	{
		#region Public extra fields that can be requested of this intent
		/// <summary>
		/// Stringified Uri to a small thumbnail of the content being shared.
		/// </summary>
		public const string EXTRA_THUMBNAIL_URI = "iconUri";

		/// <summary>
		/// The short URL for the content being shared.
		/// </summary>
		public const string EXTRA_SHORT_URI = "shortUri";

		/// <summary>
		/// One of album, artist, playlist, or track.
		/// </summary>
		public const string EXTRA_TYPE = "type";

		/// <summary>
		/// The primary artist of the content being shared. If it is an artist being shared, this is the artist.
		/// </summary>
		public const string EXTRA_ARTIST = "artist";

		/// <summary>
		/// If a playlist is being shared, the name of the user that owns the playlist.
		/// </summary>
		public const string EXTRA_OWNER = "owner";

		/// <summary>
		/// The name of the content being shared.
		/// </summary>
		public const string EXTRA_TITLE = "title";
		#endregion

		/// <summary>
		/// Gets an Android share intent for this type of content (ACTION_SEND).
		/// </summary>
		public static Intent GetShareIntent(Source source)
		{
			// A null source is rejected before any type test runs.
			Conditions.CheckNotNull(source, "source");

			// Each known subtype adds its own extras on top of the common ones. A Source matching
			// none of these checks falls through to the generic intent, which carries only the
			// shared extras.
			if(source is Album)
			{
				return GetAlbumShareIntent(source as Album);
			}

			if(source is Artist)
			{
				return GetArtistShareIntent(source as Artist);
			}

			if(source is Track)
			{
				return GetTrackShareIntent(source as Track);
			}

			if(source is Playlist)
			{
				return GetPlaylistShareIntent(source as Playlist);
			}

			return GetSourceShareIntent(source);
		}

		private static Intent GetAlbumShareIntent(Album album)
		{
			var intent = GetSourceShareIntent(album);
			intent.PutExtra(EXTRA_TYPE, "album");
			intent.PutExtra(EXTRA_ARTIST, album.ArtistName);
			return intent;
		}

		private static Intent GetArtistShareIntent(Artist artist)
		{
			var intent = GetSourceShareIntent(artist);
			// The EXTRA_ARTIST constant's value is "artist", so the type extra reads the same as
			// the other literal type names.
			intent.PutExtra(EXTRA_TYPE, EXTRA_ARTIST);
			intent.PutExtra(EXTRA_ARTIST, artist.ArtistName);
			return intent;
		}

		private static Intent GetTrackShareIntent(Track track)
		{
			var intent = GetSourceShareIntent(track);
			intent.PutExtra(EXTRA_TYPE, "track");
			intent.PutExtra(EXTRA_ARTIST, track.ArtistName);
			return intent;
		}

		private static Intent GetPlaylistShareIntent(Playlist playlist)
		{
			var intent = GetSourceShareIntent(playlist);
			intent.PutExtra(EXTRA_TYPE, "playlist");
			intent.PutExtra(EXTRA_OWNER, playlist.OwnerName);
			return intent;
		}

		private static Intent GetSourceShareIntent(Source source)
		{
			// ACTION_SEND with text/plain lets any app that accepts shared text receive this.
			var intent = new Intent(Intent.ActionSend);
			intent.SetType("text/plain");
			// When the task is reset, the chosen share target is cleared from it, so relaunching
			// the app from the launcher does not land back in that activity.
			intent.AddFlags(ActivityFlags.ClearWhenTaskReset);
			// The thumbnail extra is present only when the source has an icon URI, so receivers
			// must handle it being absent.
			if(source.BaseIconUri != null)
			{
				intent.PutExtra(EXTRA_THUMBNAIL_URI, source.BaseIconUri.ToString());
			}
			intent.PutExtra(EXTRA_SHORT_URI, source.ShortUri.ToString());
			intent.PutExtra(EXTRA_TITLE, source.Name);
			intent.PutExtra(Intent.ExtraSubject, source.Name);
			// The message text repeats EXTRA_SHORT_URI, so clients that ignore extras still send a
			// working link.
			intent.PutExtra(Intent.ExtraText, source.ShortUri.ToString());
			
			return intent;
		}
	}
}
