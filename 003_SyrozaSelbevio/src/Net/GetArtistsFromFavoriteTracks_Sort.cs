/*
 * Sort orders for artists from favorite tracks; DateAdded is 0.
 */
namespace Syroza.Selbevio.Net {
    public enum GetArtistsFromFavoriteTracks_Sort {
        DateAdded,
        Name,
    }
}
