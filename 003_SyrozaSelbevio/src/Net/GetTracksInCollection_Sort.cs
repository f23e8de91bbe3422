/*
 * Sort orders for tracks in a collection; Album is 0 and Artist is last at 4.
 */
namespace Syroza.Selbevio.Net {
    public enum GetTracksInCollection_Sort {
        Album,
        PlayCount,
        DateAdded,
        Name,
        Artist,
    }
}
