/*
 * Synced item kinds: TracksAndAlbums is 0 and Playlists is 1.
 */
namespace Syroza.Selbevio.Net {
    public enum GetSynced_Type {
        TracksAndAlbums,
        Playlists
    }
}
