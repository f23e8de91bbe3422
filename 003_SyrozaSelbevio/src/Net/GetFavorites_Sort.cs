/*
 * Sort orders for favorites: PlayCount 0, DateAdded 1, Name 2.
 */
namespace Syroza.Selbevio.Net {
    public enum GetFavorites_Sort {
        PlayCount,
        DateAdded,
        Name,
    }
}
