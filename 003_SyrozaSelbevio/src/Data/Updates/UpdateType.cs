/*
 * Kinds of activity update; explicit values skip 2 and 4, and members after UserJoined count on
 * from 5 to 12.
 */
namespace Syroza.Selbevio.Data.Updates
{
    public enum UpdateType
    {
        AddTrackToLibrary,
        AddTrackToPlaylist,
        UserFollowed = 3,
        UserJoined = 5,
        CommentAddedToTrack,
        CommentAddedToAlbum,
        CommentAddedToArtist,
        CommentAddedToPlaylist,
        AddTrackToLibraryFromMatchCollection,
        UserSubscribed,
        AddTrackToMobile
    }
}
