/*
 * Holds one recommendation row: the producing module, the reason, a seed source, a paging cursor
 * and the recommended sources, plus a mapper from a module name to the enum.
 */
using Hyena;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data {
    public class RecommendationRow {
        public RecommendationModule Module;
        public RecommendationReason Reason;
        public Source Seed;
        public string Cursor;
        public ListModel<Source> Recommendations;

        /// <summary>
        /// Matching is exact and case-sensitive; anything unmatched, including null, maps to
        /// Albums, so "playlists" in lowercase gives Albums rather than Playlists.
        /// </summary>
        public static RecommendationModule FromString(string module)
        {
            switch (module) {
            case "Playlists":
                return RecommendationModule.Playlists;
            case "Stations":
                return RecommendationModule.Stations;
            case "ListenedToAlbum":
                return RecommendationModule.ListenedToAlbum;
            case "NewReleases":
                return RecommendationModule.NewReleases;
            case "Promoted":
                return RecommendationModule.Promoted;
            case "Seasonal":
                return RecommendationModule.Seasonal;
            case "ArtistFromListenedToArtist":
                return RecommendationModule.ArtistFromListenedToArtist;
            case "GenreFromListenedToArtist":
                return RecommendationModule.GenreFromListenedToArtist;
            default:
                return RecommendationModule.Albums;
            }
        }
    }
}
