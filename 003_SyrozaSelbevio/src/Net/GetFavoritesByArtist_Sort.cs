/*
 * Sort orders for favorites by artist; PlayCount is 0 and the default.
 */
namespace Syroza.Selbevio.Net {
    public enum GetFavoritesByArtist_Sort {
        PlayCount,
        DateAdded,
        Name
    }
}
