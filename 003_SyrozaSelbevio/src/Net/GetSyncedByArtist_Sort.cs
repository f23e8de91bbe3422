/*
 * Sort orders for synced items by artist; DateAdded is 0.
 */
namespace Syroza.Selbevio.Net {
    public enum GetSyncedByArtist_Sort {
        DateAdded,
        Name
    }
}
