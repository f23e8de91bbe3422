/*
 * Sort orders for albums in a collection; PlayCount is 0 and the default.
 */
namespace Syroza.Selbevio.Net {
    public enum GetAlbumsInCollection_Sort {
        PlayCount,
        DateAdded,
        Name,
        Artist
    }
}
