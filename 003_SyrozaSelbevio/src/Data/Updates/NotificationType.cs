/*
 * Names the kinds of notification a user can receive, grouped by blank lines into social,
 * friend-joined, album, collection-set, video, availability, follow-request, extras, comment and
 * label events.
 */
namespace Syroza.Selbevio.Data.Updates
{
    public enum NotificationType
    {
        /// <summary>
        /// None is 0, so an unset field of this type reads as None.
        /// </summary>
        None,

        UserFollowed,
        ItemShared,
        SubscribedToPlaylist,
        ReviewedPlaylist,
        AddedSongToPlaylist,
        UserFollowedRequest,

        TwitterFriendJoined,
        FacebookFriendJoined,

        NewAlbumRights,

        CollectionSetUpdated,
        CollectionSetFavorited,
        CollectionSetComment,

        NewEpisodesForSeries,
        NewMovieForStudio,
        NewSeriesForNetwork,
        NewMovieFeaturingFavoritedContributor,
        NewMovieDirectedByFavoritedContributor,
        NewMovieWrittenByFavoritedContributor,
        NewSeriesDirectedByFavoritedContributor,
        NewSeriesFeaturingFavoritedContributor,
        NewSeriesWrittenByFavoritedContributor,
        NewEpisodeForSeasonPass,

        PreorderedMovieNowAvailable,
        NewReleaseInNotifyWhenAvailable,

        PendingFollowRequestAccepted,
       
        NewExtrasForSeries,
        NewExtraForSeasonPass,

        CommentReply,
        CommentLike,
        CommentAlsoReplied,
        MessageThreadReply,
        UserMentionedInComment,

        /// <summary>
        /// Values are implicit, so LabelNewReleases is 33, and inserting a member above it
        /// renumbers every later one.
        /// </summary>
        LabelNewReleases
    }
}
