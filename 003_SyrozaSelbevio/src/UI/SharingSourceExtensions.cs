/*
 * Builds the localized text message used to share a source. The template is chosen by the source's
 * runtime type and then filled with the source's short URI and, where one applies, an artist name.
 */
using System.Text;

using Vernacular;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;


namespace Syroza.Selbevio.UI
{
    public static class SharingSourceExtensions
    {
        public static string GetSmsString (this Source source)
        {
            // Stays null for source types with no template, and that null is returned as is.
            string message = null;
            string artist_name = null;

            if (source is Track) { // Track or LimitedTrack
                // In these templates {0} is the URI and {1} the artist name, which matches the
                // argument order passed to Catalog.Format at the end.
                message = Catalog.GetString ("Check out this song by {1} - {0}", "Parameters are song URL and artist name");
                artist_name = ((Track) source).ArtistDisplayName;
            } else if (source is Album) { // Album or HeavyRotation album
                message = Catalog.GetString ("Check out this album by {1} — {0}", "Parameters are album URL and artist name");
                artist_name = ((Album) source).ArtistDisplayName;
            } else if (source is Playlist) { // Playlist or HeavyRotation playlist
                // Playlist, station and live-stream templates use only {0}, so artist_name stays
                // null and the second argument is unused.
                message = Catalog.GetString ("Check out this playlist — {0}", "Parameter is playlist URL");
            } else if (source is Artist) { // Artist or HeavyRotation artist
                message = Catalog.GetString ("Check out {1} on [product_name] — {0}", "Parameters are artist URL and artist name");
                // Artists supply their own Name as the {1} value.
                artist_name = source.Name;
            } else if (source is Station) { // Station or HeavyRotation station
                message = Catalog.GetString ("Check out this station — {0}", "Parameter is station URL");
            } else if (source is LiveRadioStream) {
                message = Catalog.GetString ("Check out this live station - {0}", "Parameter is live station URL");
            }
            // Formatting is skipped for unrecognized types, so those return null.
            if (message != null)
                message = Catalog.Format (message, source.ShortUriString, artist_name);
            return message;
        }
    }
}
