/*
 * Kinds of user playlist; Favorites is 0 and Owned is last at 3.
 */
namespace Syroza.Selbevio.Net {
    public enum GetUserPlaylists_Kind {
        Favorites,
        Subscribed,
        Collab,
        Owned
    }
}
