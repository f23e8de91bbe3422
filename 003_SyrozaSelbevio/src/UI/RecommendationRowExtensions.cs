/*
 * Turns a recommendation row's module and reason into localized header and label text for the
 * tablet and phone layouts. SuggestedFromModule and FromModule map each module to a phrase, with
 * and without the "Suggested" prefix. GetTabletReason picks an uppercase reason label and, for
 * history rows with no specific case, falls back to the uppercased SuggestedFromModule phrase.
 * GetPhoneHeader starts from that same phrase and swaps in a "Similar to" or "Featuring" sentence
 * built from the row's seed when the reason is history. The only shared member is TAG, used as the
 * log tag.
 */
using System;
using System.Linq;
using System.Text;

using Hyena;
using Vernacular;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.UI
{
    public static class RecommendationRowExtensions
    {
        /// <summary>
        /// Log tag passed to Log.Error and Log.Info in GetPhoneHeader.
        /// </summary>
        public static string TAG = "RecommendationRowExtensions";

        /// <summary>
        /// Any module not listed falls through to the same text as Albums. GetPhoneHeader uses the
        /// result as its default header, and GetTabletReason uppercases it.
        /// </summary>
        public static string SuggestedFromModule (this RecommendationRow row) {
            switch (row.Module) {
                case RecommendationModule.Albums: return Catalog.GetString("Suggested Albums");
                case RecommendationModule.ListenedToAlbum: return Catalog.GetString("Suggested Listened To Album");
                case RecommendationModule.NewReleases: return Catalog.GetString("Suggested New Releases");
                case RecommendationModule.Playlists: return Catalog.GetString("Suggested Playlists");
                case RecommendationModule.Promoted: return Catalog.GetString("Suggested Promoted");
                case RecommendationModule.Seasonal: return Catalog.GetString("Suggested Seasonal");
                case RecommendationModule.Stations: return Catalog.GetString("Suggested Stations");
                case RecommendationModule.ArtistFromListenedToArtist: return Catalog.GetString("Suggested Artist Stations from Listened To Artist");
                case RecommendationModule.GenreFromListenedToArtist: return Catalog.GetString("Suggested Genre Stations from Listened To Artist");
                default: return Catalog.GetString("Suggested Albums");
            }
        }

        /// <summary>
        /// Same module-to-text mapping as SuggestedFromModule but without the "Suggested" prefix,
        /// again defaulting to the Albums text.
        /// </summary>
        public static string FromModule (this RecommendationRow row) {
            switch (row.Module) {
                case RecommendationModule.Albums: return Catalog.GetString("Albums");
                case RecommendationModule.ListenedToAlbum: return Catalog.GetString("Listened To Album");
                case RecommendationModule.NewReleases: return Catalog.GetString("New Releases");
                case RecommendationModule.Playlists: return Catalog.GetString("Playlists");
                case RecommendationModule.Promoted: return Catalog.GetString("Promoted");
                case RecommendationModule.Seasonal: return Catalog.GetString("Seasonal");
                case RecommendationModule.Stations: return Catalog.GetString("Stations");
                case RecommendationModule.ArtistFromListenedToArtist: return Catalog.GetString("Artist Stations from Listened To Artist");
                case RecommendationModule.GenreFromListenedToArtist: return Catalog.GetString("Genre Stations from Listened To Artist");
                default: return Catalog.GetString("Albums");
            }
        }

        /// <summary>
        /// Called only for the FromFriends reason. Playlists and Stations get their own wording,
        /// and every other module shares the generic "people you follow" text.
        /// </summary>
        private static string FromFriends (RecommendationModule module) {
            switch (module) {
                case RecommendationModule.Playlists: return Catalog.GetString("POPULAR PLAYLISTS IN YOUR NETWORK");
                case RecommendationModule.Stations: return Catalog.GetString("POPULAR STATIONS IN YOUR NETWORK");
                default: return Catalog.GetString("POPULAR WITH THE PEOPLE YOU FOLLOW");
            }
        }

        // Tablet
        public static string GetTabletReason (this RecommendationRow row) {
            // Every branch yields uppercase text, either as the catalog key itself or through
            // ToUpper after the lookup, so the translated string is what gets uppercased.
            switch (row.Reason) {
                case RecommendationReason.FromArtist: return Catalog.GetString("FROM ARTIST");
                case RecommendationReason.FromDemographics: return Catalog.GetString("POPULAR IN YOUR AREA");
                case RecommendationReason.FromFriends: return FromFriends(row.Module);
                case RecommendationReason.FromHistory:
                    // The module checks come before the seed check, so the two artist-station
                    // modules win whatever the seed is. For example, a Playlists row with a
                    // non-Album seed yields the uppercased "Suggested Playlists" text.
                    if (row.Module == RecommendationModule.ArtistFromListenedToArtist)
                        return Catalog.GetString("SIMILAR TO");
                    else if (row.Module == RecommendationModule.GenreFromListenedToArtist)
                        return Catalog.GetString("FEATURING");
                    else if (row.Seed is Album)
                        return Catalog.GetString("SIMILAR TO");
                    else
                        return row.SuggestedFromModule().ToUpper();
                // ToUpper runs after translation, so the localized form is uppercased, not the
                // key.
                case RecommendationReason.FromTopCharts: return Catalog.GetString("POPULAR ON [product_name]").ToUpper ();
                // Covers every reason not named above.
                default: return Catalog.GetString("SIMILAR TO MUSIC YOU'VE LIKED");
            }
        }

        // Phone
        public static string GetPhoneHeader (this RecommendationRow row) {
            // Default header; only FromHistory rows can replace it, and even then only when the
            // seed has the expected type.
            string header = row.SuggestedFromModule ();
            if (row.Reason == RecommendationReason.FromHistory) {
                // One template serves both the artist-station case and the album-seed case below.
                string from_history = Catalog.GetString("Similar to {0}", "{0} is an artist, from artist stations.");
                if (row.Module == RecommendationModule.ArtistFromListenedToArtist || row.Module == RecommendationModule.GenreFromListenedToArtist) {
                    // The cast gives null when the seed is not an Artist, which leaves the default
                    // header in place.
                    Artist history_artist = row.Seed as Artist;
                    if (history_artist != null) {
                        if (row.Module == RecommendationModule.ArtistFromListenedToArtist)
                            header = Catalog.Format(from_history, history_artist.ArtistDisplayName);
                        else if (row.Module == RecommendationModule.GenreFromListenedToArtist) {
                            // The genre-station module says "Featuring" where the artist-station
                            // module says "Similar to".
                            string title = Catalog.GetString ("Featuring {0}", "{0} is an artist, from the genre station suggested");
                            header = Catalog.Format(title, history_artist.ArtistDisplayName);
                        }
                    } else {
                        // A missing artist seed for these two modules is logged as an error, while
                        // a missing album seed below is only logged as info.
                        Log.Error(TAG, "artist was null, returning default header for module {0}", row.Module);
                    }
                } else {
                    // For every other module the seed is read as an Album, and the header names
                    // the album's artist rather than the album. For example, an album whose
                    // ArtistDisplayName is "X" gives "Similar to X".
                    Album history_album = row.Seed as Album;
                    if (history_album != null) {
                        header = Catalog.Format(from_history, history_album.ArtistDisplayName);
                    } else {
                        Log.Info(TAG, "album was null, returning default header for module {0}", row.Module);
                    }
                }
            }
            // When the reason is not FromHistory, this is still the SuggestedFromModule text.
            return header;
        }
    }
}
