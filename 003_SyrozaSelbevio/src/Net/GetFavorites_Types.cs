/*
 * Favorite categories; Artists is 0 and TracksAndAlbums is last at 4.
 */
namespace Syroza.Selbevio.Net {
    public enum GetFavorites_Types {
        Artists,
        Labels,
        Playlists,
        Stations,
        TracksAndAlbums
    }
}
