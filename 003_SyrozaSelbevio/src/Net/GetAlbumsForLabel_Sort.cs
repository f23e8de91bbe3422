/*
 * Sort orders for a label's albums; ReleaseDate comes first at 0.
 */
namespace Syroza.Selbevio.Net {
    public enum GetAlbumsForLabel_Sort {
        ReleaseDate,
        PlayCount,
        Name
    }
}
