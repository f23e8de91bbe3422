/*
 * Turns a Notification, a group of NotificationItem entries sharing one NotificationType, into a
 * ListItem for display. Create runs the public static extractors, and most of them read only the
 * first item. Primary text comes from a switch on the type, with helpers that phrase aggregates by
 * count. Secondary text is the first item's message, the icon and source URIs come from the
 * notifier, album artist, label or shared source, and the time is the first item's age. SourceUri
 * must be set before Template is chosen, since a present source icon selects Type2, and the
 * extractors keep no state, so each can be called on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Vernacular;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Updates;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.UI
{
    /// <summary>
    /// List entry for one notification, carrying layout and formatting hints next to ListItem's
    /// primary text, secondary text and icon; Create fills them in.
    /// </summary>
    public class NotificationListItem : ListItem
    {
        #region Properties
        /// <summary>
        /// Icon of the source the notification is about, taken either directly or through a
        /// commented item. It is null for album and label release notifications and whenever no
        /// source is found, which keeps the item on Type1.
        /// </summary>
        public Uri SourceUri { get; set; }

        /// <summary>
        /// Localized age of the first item, or empty when there are no items.
        /// </summary>
        public string RelativeTime { get; set; }

        /// <summary>
        /// True when the items come from more than one distinct user, artist or label, as counted
        /// by HasMultipleNotificationIcons.
        /// </summary>
        public bool HasMultipleUsers { get; set; }

        public NotificationCustomAvatarType CustomAvatarType { get; set; }

        public NotificationTemplate Template { get; set; }

        /// <summary>
        /// Set from HasMessage, so only shared items and message replies that carry a message on
        /// their first item get a bold name.
        /// </summary>
        public bool BoldPrimaryText { get; set; }

        public bool DisableTextTruncation { get; set; }
        #endregion

        public NotificationListItem() { }

        /// <summary>
        /// Returns null for a null notification. An empty Items array yields empty or null fields
        /// and Type1 rather than an error, because each extractor checks the length first.
        /// </summary>
        public static NotificationListItem Create(Notification notification)
        {
            if (notification == null)
            {
                return null;
            }

            NotificationListItem item = new NotificationListItem
            {
                PrimaryText = NotificationListItem.GetNotificationPrimaryText(notification),
                SecondaryText = NotificationListItem.GetNotificationSecondaryText(notification),
                IconUri = NotificationListItem.GetNotificationIconUri(notification),
                SourceUri = NotificationListItem.GetNotificationSourceUri(notification),
                RelativeTime = NotificationListItem.GetNotificationRelativeTime(notification),
                HasMultipleUsers = NotificationListItem.HasMultipleNotificationIcons(notification),
                BoldPrimaryText = NotificationListItem.HasMessage(notification),
            };

            // Template must be chosen after the initializer, because GetTemplate reads the
            // SourceUri that was just assigned.
            item.Template = item.GetTemplate();

            return item;
        }

        /// <summary>
        /// Items that have a source image use Type2, and all others use Type1.
        /// </summary>
        private NotificationTemplate GetTemplate()
        {
            if (this.SourceUri != null)
            {
                return NotificationTemplate.Type2;
            }

            return NotificationTemplate.Type1;
        }

        #region Notification Data Extraction
        /// <summary>
        /// Returns an empty string for null or empty input, when the first item has no notifier,
        /// and for any type the switch does not list. The notifier check applies to every type,
        /// including album and label releases whose text does not name a user.
        /// </summary>
        public static string GetNotificationPrimaryText(Notification notification)
        {
            var result = String.Empty;

            if ((notification == null) ||
                (notification.Items == null))
            {
                return result;
            }

            var items = notification.Items;
            var count = items.Length;

            if (count == 0)
            {
                return result;
            }

            User firstUser = items[0].Notifier;
            if (firstUser == null)
            {
                return result;
            }

            switch (notification.NotificationType)
            {
                case NotificationType.UserFollowed:
                    result = NotificationListItem.GetNotificationPrimaryTextForUserFollowed(items);
                    break;
                case NotificationType.ItemShared:
                    result = NotificationListItem.GetNotificationPrimaryTextForItemShared(items);
                    break;
                case NotificationType.SubscribedToPlaylist:
                    // Single-user phrasings use only the first item's notifier, even when more
                    // items are aggregated.
                    result = Catalog.Format(Catalog.GetString("{0} favorited your playlist.", "{0} is the name of a user"), firstUser.DisplayName);
                    break;
                case NotificationType.ReviewedPlaylist:
                    result = Catalog.Format(Catalog.GetString("{0} commented on your playlist.", "{0} is the name of a user"), firstUser.DisplayName);
                    break;
                case NotificationType.AddedSongToPlaylist:
                    result = Catalog.Format(Catalog.GetString("{0} added a song to your playlist.", "{0} is the name of a user"), firstUser.DisplayName);
                    break;
                case NotificationType.TwitterFriendJoined:
                    result = Catalog.Format(Catalog.GetString("Your Twitter friend {0} is on [product_name].", "{0} is the name of a user"), firstUser.DisplayName);
                    break;
                case NotificationType.FacebookFriendJoined:
                    result = Catalog.Format(Catalog.GetString("Your Facebook friend {0} is on [product_name].", "{0} is the name of a user"), firstUser.DisplayName);
                    break;
                case NotificationType.NewAlbumRights:
                    result = NotificationListItem.GetNotificationPrimaryTextForNewAlbumRights(items);
                    break;
                case NotificationType.PendingFollowRequestAccepted:
                    result = NotificationListItem.GetNotificationPrimaryTextForPendingFollowRequestAccepted(items);
                    break;
                case NotificationType.CommentReply:
                    result = Catalog.Format(Catalog.GetString("{0} replied to your comment.", "{0} is the name of a user"), firstUser.DisplayName);
                    break;
                case NotificationType.CommentLike:
                    result = NotificationListItem.GetNotificationPrimaryTextForCommentLike(items);
                    break;
                case NotificationType.CommentAlsoReplied:
                    result = NotificationListItem.GetNotificationPrimaryTextForCommentAlsoReplied(items);
                    break;
                case NotificationType.MessageThreadReply:
                    // Message replies show only the sender's name, and HasMessage turns the
                    // message itself into the secondary text.
                    result = firstUser.DisplayName;
                    break;
                case NotificationType.UserMentionedInComment:
                    result = Catalog.Format(Catalog.GetString("{0} mentioned you in a comment.", "{0} is the name of a user"), firstUser.DisplayName);
                    break;
                case NotificationType.LabelNewReleases:
                    result = NotificationListItem.GetNotificationPrimaryTextForLabelNewReleases(items);
                    break;
            }

            return result;
        }

        /// <summary>
        /// The count is the number of items, not of distinct users, so three items give "A and 2
        /// others started following you.". Two items with no second notifier fail every branch and
        /// return an empty string.
        /// </summary>
        private static string GetNotificationPrimaryTextForUserFollowed(NotificationItem[] items)
        {
            var result = String.Empty;
            if (items.Length == 0)
            {
                return result;
            }

            var count = items.Length;
            User firstUser = items[0].Notifier;

            if (firstUser == null)
            {
                return result;
            }

            if (count == 1)
            {
                result = Catalog.Format(Catalog.GetString("{0} started following you.", "{0} is the name of a user"), firstUser.DisplayName);
            }
            else if ((count == 2) &&
                     (items[1].Notifier != null))
            {
                result = Catalog.Format(Catalog.GetString("{0} and {1} started following you.", "{0} is the name of a user; {1} is the name of another user"), firstUser.DisplayName, items[1].Notifier.DisplayName);
            }
            else if (count > 2)
            {
                result = Catalog.Format(Catalog.GetString("{0} and {1} others started following you.", "{0} is the name of a user; {1} is the number of people"), firstUser.DisplayName, (count - 1));
            }

            return result;
        }

        /// <summary>
        /// Only the first item is phrased. A message on it replaces the sentence with the sender's
        /// name, and a source of any type not tested below leaves the result empty.
        /// </summary>
        private static string GetNotificationPrimaryTextForItemShared(NotificationItem[] items)
        {
            var result = String.Empty;
            if (items.Length == 0)
            {
                return result;
            }

            // Item Shared notifications are aggregates of album, song and playlist notifications from the same user.
            // We only display the first one, ignoring the additional ones (we show a "+x" next to the image)
            NotificationItem it1 = items[0];
            if ((it1 == null) ||
                (it1.Notifier == null) ||
                (it1.Source == null))
            {
                return result;
            }

            User notificationFrom = it1.Notifier;

            if (String.IsNullOrEmpty(it1.Message))
            {
                Source source = it1.Source;

                // The user is taken from the first notification (as they all have the same user)
                if (source is Album)
                {
                    result = Catalog.Format(Catalog.GetString("{0} shared an album with you.", "{0} is the name of a user"), notificationFrom.DisplayName);
                }
                else if (source is Track)
                {
                    result = Catalog.Format(Catalog.GetString("{0} shared a song with you.", "{0} is the name of a user"), notificationFrom.DisplayName);
                }
                else if (source is Playlist)
                {
                    result = Catalog.Format(Catalog.GetString("{0} shared a playlist with you.", "{0} is the name of a user"), notificationFrom.DisplayName);
                }
                else if (source is Station)
                {
                    result = Catalog.Format(Catalog.GetString("{0} shared a station with you.", "{0} is the name of a user"), notificationFrom.DisplayName);
                }
                else if (source is Label)
                {
                    result = Catalog.Format(Catalog.GetString("{0} shared a label with you.", "{0} is the name of a user"), notificationFrom.DisplayName);
                }
                else if (source is LiveRadioStream)
                {
                    result = Catalog.Format(Catalog.GetString("{0} shared a live station with you.", "{0} is the name of a user"), notificationFrom.DisplayName);
                }
            }
            else
            {
                result = notificationFrom.DisplayName;
            }

            return result;
        }

        /// <summary>
        /// Collects each distinct artist display name from the album items, in item order, and
        /// hands the list to the shared phrasing. Names are compared, not artist keys, so two
        /// artists with the same display name count once.
        /// </summary>
        private static string GetNotificationPrimaryTextForNewAlbumRights(NotificationItem[] items)
        {
            var result = String.Empty;
            var artists = new List<string>();

            // We aggregate all the artist names - assuming display names are all distinct
            // this will be the number we need to use.
            for (var i = 0; i < items.Length; i++)
            {
                NotificationItem item = items[i];
                if ((item != null) &&
                    (item.Source != null) &&
                    (item.Source is Album))
                {
                    Album album = (item.Source as Album);
                    // Contains also matches null, so albums without an artist name add a single
                    // null entry, and that entry empties the phrasing if it lands first or second.
                    if (!artists.Contains(album.ArtistDisplayName))
                    {
                        artists.Add(album.ArtistDisplayName);
                    }
                }
            }

            return NotificationListItem.GetNotificationPrimaryTextForMoreMusic(artists);
        }

        /// <summary>
        /// Same collection as for album rights, but over the Name of any non-null source, not only
        /// Label sources.
        /// </summary>
        private static string GetNotificationPrimaryTextForLabelNewReleases(NotificationItem[] items)
        {
            string result = String.Empty;
            var create = new List<string>();

            // We aggregate all the label names - assuming display names are all distinct
            // this will be the number we need to use.
            for (var i = 0; i < items.Length; i++)
            {
                NotificationItem item = items[i];
                if ((item != null) &&
                    (item.Source != null))
                {
                    Source source = item.Source;
                    if (!create.Contains(source.Name))
                    {
                        create.Add(source.Name);
                    }
                }
            }

            return NotificationListItem.GetNotificationPrimaryTextForMoreMusic(create);
        }

        /// <summary>
        /// Phrases one, two or more names; for example ["A", "B", "C"] gives the "{0}, {1} and
        /// more" form with A and B. If the first name, or for two or more names the second, is null
        /// or empty, the result is empty.
        /// </summary>
        private static string GetNotificationPrimaryTextForMoreMusic(List<string> artists)
        {
            var result = String.Empty;

            if (artists.Count == 0)
            {
                return result;
            }

            var it1 = artists[0];
            var it2 = String.Empty;

            if (artists.Count > 1)
            {
                it2 = artists[1];
            }

            bool hasFirstTwoArtists = !String.IsNullOrEmpty(it1) && !String.IsNullOrEmpty(it2);

            if (artists.Count == 1 && !String.IsNullOrEmpty(it1))
            {
                result = Catalog.Format(Catalog.GetString("More music from {0} is now on [product_name].", "{0} is the name of an artist"), it1);
            }
            else if (artists.Count == 2 && hasFirstTwoArtists)
            {
                result = Catalog.Format(Catalog.GetString("More music from {0} and {1} is now on [product_name].", "{0} is the name of an artist; {1} is the name of another artist"), it1, it2);
            }
            else if (artists.Count > 2 && hasFirstTwoArtists)
            {
                result = Catalog.Format(Catalog.GetString("More music from {0}, {1} and more is now on [product_name].", "{0} is the name of an artist; {1} is the name of another artist"), it1, it2);
            }

            return result;
        }

        /// <summary>
        /// Lists every accepted user. For names A, B and C, firstUsers is A and B, joined as "A,
        /// B", and C fills {1}. Items without a notifier are skipped, and duplicate names are kept.
        /// </summary>
        private static string GetNotificationPrimaryTextForPendingFollowRequestAccepted(NotificationItem[] items)
        {
            var result = String.Empty;

            var userNames = items
                .Where(i => (i != null) && (i.Notifier != null))
                .Select(i => i.Notifier.DisplayName)
                .ToArray();

            if (userNames == null || userNames.Length == 0)
            {
                return result;
            }

            // aggregateCount is at least 1 here, so firstUsersCount is never negative, and for a
            // single name Take(0) gives an empty array that is not used.
            var aggregateCount = userNames.Count();
            var firstUsersCount = aggregateCount - 1;

            var firstUsers = userNames.Take(firstUsersCount).ToArray();

            if (aggregateCount == 1)
            {
                result = Catalog.Format(Catalog.GetString("You are now following {0}.", "{0} is the name of a user"), userNames[0]);
            }
            else if (aggregateCount > 1)
            {
                result = Catalog.Format(Catalog.GetString("You are now following {0} and {1}.", "{0} is a comma separated list of names; {1} is the name of the last user"), String.Join(", ", firstUsers), userNames[aggregateCount - 1]);
            }

            return result;
        }

        /// <summary>
        /// Same counting as for followers: the number of others is the item count minus one. Two
        /// items whose second item or its notifier is null give an empty string.
        /// </summary>
        private static string GetNotificationPrimaryTextForCommentLike(NotificationItem[] items)
        {
            var result = String.Empty;
            var count = items.Length;

            if (count == 0)
            {
                return result;
            }

            NotificationItem firstItem = items[0];
            if ((firstItem == null) || (firstItem.Notifier == null))
            {
                return result;
            }

            User firstUser = firstItem.Notifier;

            if (count == 1)
            {
                result = Catalog.Format(Catalog.GetString("{0} liked your comment.", "{0} is the name of a user"), firstUser.DisplayName);
            }
            else if ((count == 2) &&
                (items[1] != null) &&
                (items[1].Notifier != null))
            {
                var seconcUser = items[1].Notifier;
                result = Catalog.Format(Catalog.GetString("{0} and {1} liked your comment.", "{0} is the name of a user; {1} is the name of another user"), firstUser.DisplayName, seconcUser.DisplayName);
            }
            else if (count > 2)
            {
                result = Catalog.Format(Catalog.GetString("{0} and {1} others liked your comment.", "{0} is the name of a user; {1} is the number of people"), firstUser.DisplayName, (count - 1));
            }

            return result;
        }

        /// <summary>
        /// The wording depends on whether the first notifier is the author of the comment being
        /// replied to, matched by ObjectKey. A missing commenter gives an empty string.
        /// </summary>
        private static string GetNotificationPrimaryTextForCommentAlsoReplied(NotificationItem[] items)
        {
            var result = String.Empty;
            if (items.Length == 0)
            {
                return result;
            }

            var firstItem = items[0];

            if ((firstItem == null) ||
                (firstItem.Notifier == null) ||
                (firstItem.Comment == null))
            {
                return result;
            }

            User commenter = firstItem.Comment.Commenter;
            if (commenter != null)
            {
                var firstNotifier = firstItem.Notifier;
                if (firstNotifier.ObjectKey == commenter.ObjectKey)
                {
                    result = Catalog.Format(Catalog.GetString("{0} also replied to their comment.", "{0} is the name of a user"), firstNotifier.DisplayName);
                }
                else
                {
                    result = Catalog.Format(Catalog.GetString("{0} also replied to {1}.", "{0} is the name of a user; {1} is the name of another user"), firstNotifier.DisplayName, commenter.DisplayName);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first item's message only where HasMessage allows it, and null otherwise.
        /// </summary>
        public static string GetNotificationSecondaryText(Notification notification)
        {
            if (notification.Items.Length == 0)
            {
                return null;
            }

            if (NotificationListItem.HasMessage(notification))
            {
                return notification.Items[0].Message;
            }

            return null;
        }

        /// <summary>
        /// Returns the user image url for the current notification
        /// </summary>
        public static Uri GetNotificationIconUri(Notification notification)
        {
            if (notification.Items.Length == 0)
            {
                return null;
            }

            NotificationItem item = notification.Items[0];
            // Album rights use the first album's artist avatar, and label releases use the first
            // source's icon when it is a Label. Neither falls back to the notifier, so a missing
            // image in these two cases gives null.
            if (notification.NotificationType == NotificationType.NewAlbumRights)
            {
                var album = (item.Source as Album);
                if ((album != null) && (album.ArtistAvatarIconUri != null))
                {
                    return album.ArtistAvatarIconUri;
                }
            }
            else if (notification.NotificationType == NotificationType.LabelNewReleases)
            {
                var album = (item.Source as Label);
                if ((album != null) && (album.IconUri != null))
                {
                    return album.IconUri;
                }
            }
            else if (item.Notifier != null)
            {
                return item.Notifier.IconUri;
            }

            return null;
        }

        /// <summary>
        /// Returns a list item for the source of the notification, if available (track, album, playlist, station metadata)
        /// </summary>
        public static Uri GetNotificationSourceUri(Notification notification)
        {
            if (notification.Items.Length == 0)
            {
                return null;
            }

            // Album and label release notifications never get a source image, which keeps them on
            // Type1 with the artist or label image as the icon.
            bool isMusicNotification = (notification.NotificationType == NotificationType.NewAlbumRights) ||
                (notification.NotificationType == NotificationType.LabelNewReleases);
            if (isMusicNotification)
            {
                return null;
            }

            // If it is an aggregate notification, found in this section of code
            // we only take up to one item from the list to generate the item.
            if ((notification.Items != null) && (notification.Items.Length > 0))
            {
                // Only the first item is used, even for aggregates.
                NotificationItem it1 = notification.Items[0];

                // If the source is found use it to build the uri
                if (it1.Source != null)
                {
                    // The source for the notification (song, album, playlist)
                    return it1.Source.IconUri;
                }

                // If not it might be about a comment, therefore we check the commented
                // item and take the source from there
                if ((it1.Comment != null) && (it1.Comment.CommentedItem != null))
                {
                    var commentedItem = it1.Comment.CommentedItem;

                    // A reply to a reply points at the parent comment, so one more level is
                    // followed to reach the source it is about. If that level is not a Source, the
                    // result is null.
                    if (commentedItem is Comment)
                    {
                        var comment = (commentedItem as Comment);
                        if ((comment.CommentedItem != null) &&
                            (comment.CommentedItem is Source))
                        {
                            return (comment.CommentedItem as Source).IconUri;
                        }
                    }
                    else if (commentedItem is Source)
                    {
                        return (commentedItem as Source).IconUri;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Measures the age of the first item from its Timestamp to DateTime.UtcNow and formats it
        /// with SelbevioCatalog.GetWhenString. DateTime subtraction does not convert kinds, so the
        /// timestamp is taken as UTC.
        /// </summary>
        public static string GetNotificationRelativeTime(Notification notification)
        {
            if (notification.Items != null &&
               notification.Items.Length > 0)
            {
                DateTime notificationTimestamp = notification.Items[0].Timestamp;
                TimeSpan deltaTime = (DateTime.UtcNow - notificationTimestamp);
                return SelbevioCatalog.GetWhenString(deltaTime);
            }

            return string.Empty;
        }

        /// <summary>
        /// Counts distinct keys among the items and reports whether there is more than one: artist
        /// keys for album rights, source keys for label releases and notifier keys for every other
        /// type. For example, two albums by one artist give one key and so false.
        /// </summary>
        public static bool HasMultipleNotificationIcons(Notification notification)
        {
            if (notification.Items != null &&
               notification.Items.Length > 0)
            {
                // In this case we have to check the Artist keys for each album
                if (notification.NotificationType == NotificationType.NewAlbumRights)
                {
                    ObjectKey[] artistsKeys = notification.Items
                       .Where(i => (i != null) && (i.Source != null) && (i.Source is Album))
                       .Select(i => (i.Source as Album).ArtistKey)
                       .Distinct()
                       .ToArray();

                    return artistsKeys.Length > 1;
                }
                // Same as albums in this case we need to check for the label key not the
                // user key as the other notifications do.
                else if (notification.NotificationType == NotificationType.LabelNewReleases)
                {
                    ObjectKey[] artistsKeys = notification.Items
                       .Where(i => (i != null) && (i.Source != null))
                       .Select(i => (i.Source.ObjectKey))
                       .Distinct()
                       .ToArray();

                    return artistsKeys.Length > 1;
                }

                ObjectKey[] usersKeys = notification.Items
                   .Where(i => (i != null) && (i.Notifier != null))
                   .Select(i => (i.Notifier.ObjectKey))
                   .Distinct()
                   .ToArray();

                return usersKeys.Length > 1;
            }

            return false;
        }

        /// <summary>
        /// Returns true if this notification is show a message
        /// </summary>
        public static bool HasMessage(Notification notification)
        {
            // Only shared items and message thread replies can carry a message, and only the first
            // item's message counts. The result drives both BoldPrimaryText and the secondary
            // text.
            var canHaveMessage =
                   (notification.NotificationType == NotificationType.ItemShared) ||
                   (notification.NotificationType == NotificationType.MessageThreadReply);

            return
                (canHaveMessage) &&
                (notification.Items != null) &&
                (notification.Items.Length > 0) &&
                (!String.IsNullOrEmpty(notification.Items[0].Message));
        }
        #endregion
    }
}
