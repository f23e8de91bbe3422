using System;

using Hyena.Json;
using Syroza.Selbevio.Data.Models;


namespace Syroza.Selbevio.Data.Updates
{
    /// <summary>
    /// A NotificationItem is a portion of a notification update, there one for each item of
    /// a notification update that identifies what item, reviews, comment, playlist, artist,...
    /// is being notified
    /// </summary>
    public class NotificationItem
    {
        /// <summary>
        /// Constructs the item from the raw JsonObject
        /// </summary>
        public NotificationItem(JsonObject json)
        {
            if (json == null) {
                return;
            }

            JsonObject item_source;
            // Only the first key found among "item", "playlist" and "label" sets Source, in that
            // order.
            if (json.TryGetValue("item", out item_source)) {
                if (item_source != null) {
                    // An album, artist (?), or track
                    Source = ModelFactory.Load<Source> (item_source);
                }
            }
            else if (json.TryGetValue("playlist", out item_source)) {
                if (item_source != null) {
                    // A playlist
                    Source = ModelFactory.Load<Source>(item_source);
                }
            }
            else if (json.TryGetValue("label", out item_source)) {
                if (item_source != null) {
                    // A label is loaded as Label and stored in Source, so Label must derive from
                    // Source.
                    Source = ModelFactory.Load<Label>(item_source);
                }
            }

            JsonObject item_user;
            if (json.TryGetValue("notifier", out item_user)) {
                if (item_user != null) {
                    Notifier = ModelFactory.Load<User>(item_user);
                }
            }

            JsonObject user;
            if (json.TryGetValue("user", out user)) {
                if (user != null) {
                    User = ModelFactory.Load<User>(user);
                }
            }

            JsonObject comment;
            if (json.TryGetValue("comment", out comment)) {
                if (comment != null) {
                    Comment = ModelFactory.Load<Comment>(comment);

                    // This makes it easier for the item to display reviews/comments on reviews
                    // in the comment display cell (NotificationsCommentDisplayCell.cs) above
                    if (Comment != null && Comment.CommentedItem != null && Source == null) {
                        // If this is a comment on an album, then Comment.CommentedItem
                        // is going to be the album, so set the Source to be the commented album
                        // so that both cases can use the same code in
                        // NotificationsCommentDisplayCell.cs
                        if (Comment.CommentedItem is Source) {
                            Source = Comment.CommentedItem as Source;
                        }
                        else if (Comment.CommentedItem is Comment) {
                            // If this is a comment on a review, then Comment.CommentedItem
                            // is going to be the Review, so the real Source of the comment
                            // is the review's CommentedItem
                            var review = Comment.CommentedItem as Comment;
                            if (review != null && review.CommentedItem != null) {
                                // For a comment on a review, the source is the thing reviewed, two
                                // levels up; it stays null if that is not a Source.
                                Source = review.CommentedItem as Source;
                            }
                        }
                    }
                }
            }


            // Timestamps are treated as UTC so that later local-time conversion is correct.
            Timestamp = DateTime.SpecifyKind(json.GetDateTime("timestamp"), DateTimeKind.Utc);


			Message = json.GetValueOrFallback<string>(Message, "message");
        }

        #region Public Properties

        /// <summary>
        /// Gets the source of a notification item.
        /// </summary>
        /// <value>The source.</value>
        /// <description>
        ///The "liked by" is shown in the actual cell because it varies depending on item notification
        ///in the Notification -> NotificationsController -> NotificationsTableSource -> NotificationsCommentDisplayTableViewCell
        /// </description>
        public Source Source { get; private set; }

        /// <summary>
        /// Gets the name of this Notification Item's notifier.
        /// </summary>
        public User Notifier { get; private set; }

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <value>The user.</value>
        public User User { get; private set; }

        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// The message for this notification. For follow notificationss this is something like "John Doe
        /// is now following you", for other notification types it is the inner notification string
        /// used to go to that user's profile, comment, review, artist, settings, or otherwise
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the comment. This is the review comment for a item type review,
        /// the review on review text for review on review type notification,
        /// or the comment comment for comment type notification
        /// </summary>
        public Comment Comment { get; private set; }

        #endregion
    }
}
