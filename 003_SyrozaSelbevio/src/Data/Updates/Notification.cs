using System.Linq;

using Hyena.Json;

using Syroza.Selbevio.Data.Models;


namespace Syroza.Selbevio.Data.Updates
{
    /// <summary>
    /// A specific notification of the logged in user's feed
    /// </summary>
    public class Notification
    {
        /// <summary>
        /// Constructs the notification from the json object
        /// </summary>
        /// <param name="json">Json.</param>
        public Notification(JsonObject json)
        {
            // Default behavior if there is no JSON Notification
            if (json == null) {
                Items = new NotificationItem [0];
                return;
            }

			// A missing "notification_type" gives 0, which matches no named NotificationType;
			// unknown numbers are cast without a check.
			var notification_type = json.GetValueOrFallback<int> (0, "notification_type");
			NotificationType = (NotificationType) notification_type;

            JsonObject data;
            // A missing or null "data" leaves Items null, and so does a null "items"; FirstItem
            // handles both.
            if (json.TryGetValue("data", out data) && data != null) {
                JsonArray items;
                if (data.TryGetValue("items", out items)) {
                    if (items != null) {
                        // Non-object entries produce an item built from null, which has no fields
                        // set.
                        Items = items.Select(item => new NotificationItem(item as JsonObject)).ToArray();
                    }
                } else {
                    Items = new NotificationItem[0];
                }
            }
        }

        /// <summary>
        /// The group of items that makes up the notification
        /// </summary>
        public NotificationItem [] Items { get; private set; }

        /// <summary>
        /// Gets the type of notification
        /// </summary>
        public NotificationType NotificationType { get; private set; }

        /// <summary>
        /// Gets the user who is the "avatar" for this notification
        /// </summary>
        public User AvatarModel
        {
            get
            {
                var firstItem = FirstItem;
                return firstItem != null ? firstItem.Notifier : null;
            }
        }

        /// <summary>
        /// Gets the source for this notification. If this is an "artist review" notification,
        /// how this is populated may change from "album" to "artist"
        /// </summary>
        public Source SourceModel
        {
            get
            {
                var firstItem = FirstItem;
                return firstItem != null ? firstItem.Source : null;
            }
        }

        /// <summary>
        /// Returns the review/comment comment or (for non-comment-notification-types)
        /// the notification message
        /// </summary>
        public string Message
        {
            get
            {
                var firstItem = FirstItem;
                return firstItem != null ? firstItem.Message : null;
            }
        }

        /// <summary>
        /// The comment, if there is one for this notification. CommentType == COMMENT
        /// </summary>
        public Comment CommentModel
        {
            get
            {
                var firstItem = FirstItem;
                if (firstItem == null) {
                    return null;
                } 

                var comment = firstItem.Comment;
                
                // Hrm, if the comment was a "comment on a review",
                // display the review's comment, not the comment on
                // the review.
                // Given:
                // a user says: some review (hi)
                // another user liked that review (this is the comment)
                // It is constructed thusly: 
                // Comment.Comment = "hi"
                // Comment.CommentedItem = ReviewComment
                // ReviewComment.Comment = "some review"
                // Comment.Source = the reviewed album
                if (comment != null && comment.CommentedItem != null && comment.CommentedItem is Comment) {
                    // Only one level is unwrapped: for a comment on a review, the review is
                    // returned.
                    comment = comment.CommentedItem as Comment;
                }
                
                return comment;
            }
        }

        /// <summary>
        /// Returns only the first item, usually this is the item you want to display for
        /// a notification
        /// </summary>
        public NotificationItem FirstItem
        {
            get
            {
                // Every accessor goes through FirstItem, so items after the first are never shown
                // by these properties.
                if (Items != null && Items.Length > 0) {
                    return Items[0];
                }
                return null;
            }
        }
    }
}
