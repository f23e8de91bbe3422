/*
 * Sort orders for an artist's albums; ReleaseDate is 0 and the default.
 */
namespace Syroza.Selbevio.Net {
    public enum GetAlbumsForArtist_Sort {
        ReleaseDate,
        PlayCount,
        Name
    }
}
