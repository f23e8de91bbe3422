/*
 * Sort orders for user playlists: Name is 0 and LastUpdated is 1.
 */
namespace Syroza.Selbevio.Net {
    public enum GetUserPlaylists_Sort {
        Name,
        LastUpdated
    }
}
