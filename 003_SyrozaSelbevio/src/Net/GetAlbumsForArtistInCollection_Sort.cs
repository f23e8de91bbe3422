/*
 * Sort orders for an artist's albums in a collection; ReleaseDate is 0.
 */
namespace Syroza.Selbevio.Net {
    public enum GetAlbumsForArtistInCollection_Sort {
        ReleaseDate,
        Name
    }
}
