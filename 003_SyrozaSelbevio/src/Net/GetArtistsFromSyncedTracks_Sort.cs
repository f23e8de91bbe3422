/*
 * Sort orders for artists from synced tracks; DateAdded is 0.
 */
namespace Syroza.Selbevio.Net {
    public enum GetArtistsFromSyncedTracks_Sort {
        DateAdded,
        Name
    }
}
