/*
 * Loads the current user's notifications page by page from the web service, turns them into list
 * rows and sends taps on a row, an avatar or a source to the matching screen. Load sends
 * last_seen_id, page_size and a field list. On success it hands the feed to SetList, which
 * replaces the list, or to AddRangeToList, which appends to it, and both store the feed's
 * LastSeenId as the next cursor. NotificationsList holds the Notification behind each shown row in
 * the same order, so the tap handlers look notifications up by row index. New-release and
 * new-follower notifications, and comment-like ones on an avatar tap, open a list view when they
 * group more than one distinct key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hyena;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data.Updates;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class NotificationsPresenter : ListPresenter<NotificationListItem, INotificationsView>
    {
        const string TAG = "NotificationsPresenter";
        /// <summary>
        /// Sent as the last argument of every GetNotifications call. Entries are grouped by model
        /// type, and each group for User, Album, Playlist, Station and Label opens with a "-Type.*"
        /// entry followed by "Type.field" entries.
        /// </summary>
        readonly JsonArray NOTIFICATION_EXTRAS = new JsonArray() {
            "-User.*", 
                "User.key",
                "User.type",
                "User.icon",
                "User.displayName", 
                "User.firstName", 
                "User.lastName", 
                "User.canUnfollow", 
                "User.hasIcon",
                "User.location",
            "-Album.*", 
                "Album.key", 
                "Album.type", 
                "Album.name", 
                "Album.icon", 
                "Album.artist", 
                "Album.canStream", 
                "Album.length", 
                "Album.artistKey",
                "Album.trackKeys",
                "Album.canTether",
                "Album.artistAvatarIcon",
            "-Playlist.*", 
                "Playlist.key", 
                "Playlist.type", 
                "Playlist.name", 
                "Playlist.icon", 
                "Playlist.owner", 
            "-Station.*",
                "Station.key",
                "Station.type", 
                "Station.name", 
                "Station.icon", 
            "-Label.*",
                "Label.key",
                "Label.type",
                "Label.name",
                "Label.dynamicIcon",
                "Label.radioKey"
        };
        /// <summary>
        /// Runs parallel to the view's rows because ConvertToViewModels adds a notification only
        /// when its row is kept, so row N maps to NotificationsList[N].
        /// </summary>
        List<Notification> notifications_list;
        
        /// <summary>
        /// Paging cursor taken from each successful feed. A drag load sets it back to null before
        /// reloading, so that request carries no cursor.
        /// </summary>
        string last_seen_id;
        /// <summary>
        /// Passed as the page size on every request and not changed anywhere in this class.
        /// </summary>
        int page_size = 20;
        bool can_navigate_to_station_catalog;
        
        public NotificationsPresenter(INotificationsView view, bool canNavigateToStationCatalog = true) : base(view)
        {
            // Read only by NavigateToSource, which passes it on when a station or live radio
            // stream is opened or played.
            can_navigate_to_station_catalog = canNavigateToStationCatalog;
            Load();          
            View.HeaderView.Title = Vernacular.Catalog.GetString("Notifications");
            View.AvatarActivated += view_AvatarActivated;
            View.SourceActivated += view_SourceActivated;
        }

        /// <summary>
        /// The list is created on first read, so reads through this property return a list unless
        /// null has been assigned through the setter.
        /// </summary>
        List<Notification> NotificationsList { 
            get { 
                if (notifications_list == null) {
                    notifications_list = new List<Notification>();
                }
                return notifications_list;
            }
            set { notifications_list = value; }
        }

        public override void Dispose()
        {
            View.AvatarActivated -= view_AvatarActivated;
            View.SourceActivated -= view_SourceActivated;
            base.Dispose();
        }

        protected override bool SupportsScrollLoad {
            get { return true; }
        }

        protected override bool SupportsDragLoad {
            get { return true; }
        }

        protected override void Load()
        {
            // Replaces the shown list with the returned feed and sends the current cursor with the
            // request.
            Load(feed => SetList(feed));
        }

        protected override void view_ItemActivated(object sender, int index, int section, NotificationListItem item)
        {
            var notification = GetNotificationAtIndex(index);
            if (notification == null) {
                return;
            }
            
            // The type checks come before the model checks, so a new-release or followed
            // notification never falls through to comment, source or avatar navigation, even when
            // it carries those models.
            if (notification.NotificationType == NotificationType.NewAlbumRights || notification.NotificationType == NotificationType.LabelNewReleases) {
                HandleNewReleasesTap(notification);
            } else if (notification.NotificationType == NotificationType.UserFollowed) {
                HandleUserFollowedTap(notification);
            } else if (notification.CommentModel != null) {
                NavigationManager.Navigate(typeof(ICommentThreadView), notification.CommentModel);
            } else if (notification.SourceModel != null) {
                NavigateToSource(notification.SourceModel);
            } else if (notification.AvatarModel != null) {
                NavigationManager.Navigate(typeof(IUserView), notification.AvatarModel);
            }
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, NotificationListItem item, object userData)
        {
        }
    
        protected override void view_LoadActivated(object sender, ListLoadType type, int index)
        {
            switch (type) {
                case ListLoadType.DragLoad:
                    if (SupportsDragLoad) {
                        View.ShowDragLoadingIndicator = true;
                        // Clearing the cursor before loading means the refresh is requested
                        // without one, and SetList then replaces the rows instead of appending to
                        // them.
                        last_seen_id = null;
                        Load(feed => {
                            SetList(feed);
                            View.ShowDragLoadingIndicator = false;
                        });
                    }
                break;

                case ListLoadType.ScrollLoad:
                    if (SupportsScrollLoad) {
                        View.SetScrollLoadIndicatorEnabled(true);
                        View.ShowScrollLoadingIndicator = true;
                        // Keeps the cursor from the previous feed and appends the result, so
                        // earlier rows and their NotificationsList entries stay where they are.
                        Load(feed => {
                            AddRangeToList(feed);
                            View.ShowScrollLoadingIndicator = false;
                        });    
                    }
                break;

                default:
                    base.view_LoadActivated(sender, type, index);
                break;
            }
        }

        
        void view_AvatarActivated(object sender, EventArgs<int> args)
        {
            var index = args.Value;
            var notification = GetNotificationAtIndex(index);
            if (notification == null) {
                return;
            }

            // Unlike a row tap, an avatar tap on a comment-like notification goes to the likers.
            // Any other unhandled type navigates by the avatar model itself instead of forcing
            // IUserView.
            if (notification.NotificationType == NotificationType.NewAlbumRights || notification.NotificationType == NotificationType.LabelNewReleases) {
                HandleNewReleasesTap(notification);
            } else if (notification.NotificationType == NotificationType.UserFollowed) {
                HandleUserFollowedTap(notification);
            } else if (notification.NotificationType == NotificationType.CommentLike) {
                HandleCommentLikedAvatarTap(notification);
            } else {
                var avatarModel = notification.AvatarModel;
                if (avatarModel != null) {
                    NavigationManager.Navigate(avatarModel, null);
                }
            }
        }

        void HandleNewReleasesTap(Notification notification)
        {
            // Distinct keys decide the case. Items whose sources are A, A and B give two keys, so
            // a list view opens with "A,B"; items from one source alone open that source.
            var objectKeys = (from i in notification.Items where i != null && i.Source != null select i.Source.ObjectKey)
                .Distinct()
                .ToArray();
            if (objectKeys.Length > 0) {
                if (objectKeys.Length == 1) {
                    // just tapping the notification label icon, display the label
                    var item = notification.FirstItem;
                    if (item != null && item.Source != null) {
                        NavigationManager.Navigate(item.Source, null);
                    }
                } else {
                    // multiple labels, show list
                    NavigationManager.Navigate(typeof(INotificationNewReleasesView), new Dictionary<string, string> {                    
                        { NavigationManager.EXTRAS_OBJECT_MODEL_LIST, StringExtensions.Join(objectKeys, ",") }
                    });
                }
            }
        }

        void HandleUserFollowedTap(Notification notification)
        {
            var objectKeys = (from i in notification.Items where i != null && i.Notifier != null select i.Notifier.ObjectKey)
                .Distinct()
                .ToArray();
            if (objectKeys.Length > 0) {
                if (objectKeys.Length == 1) {
                    // With one distinct follower, the notification's avatar model is opened
                    // instead of a lookup by that key.
                    var user = notification.AvatarModel;
                    if (user != null) {
                        NavigationManager.Navigate(user, null);
                    }
                } else {
                    // The keys are joined with commas and sent with a title, which matches the key
                    // string and title that NotificationUsersPresenter's constructor takes.
                    NavigationManager.Navigate(typeof(INotificationUsersView), new Dictionary<string, string> {
                        { NavigationManager.EXTRAS_OBJECT_MODEL_LIST, StringExtensions.Join(objectKeys, ",") },
                        { NavigationManager.EXTRAS_PRIMARY_TEXT, Vernacular.Catalog.GetString("New Followers") }
                    });
                }
            }
        }

        void HandleCommentLikedAvatarTap(Notification notification)
        {
            var objectKeys = (from i in notification.Items where i != null && i.Notifier != null select i.Notifier.ObjectKey)
                .Distinct()
                .ToArray();
            if (objectKeys.Length > 0) {
                // Several distinct likers open the like list for the comment. If the comment model
                // is missing, the tap does nothing.
                var comment = notification.CommentModel;
                if (objectKeys.Length == 1) {
                    var user = notification.AvatarModel;
                    if (user != null) {
                        NavigationManager.Navigate(user, null);
                    }
                } else if (comment != null) {
                    NavigationManager.Navigate(typeof(ICommentLikeListView), comment);
                }
            }
        }

        void view_SourceActivated(object sender, EventArgs<int> args)
        {
            var index = args.Value;
            var notification = GetNotificationAtIndex(index);
            if (notification != null) {
                NavigateToSource(notification.SourceModel);
            }
        }

        Notification GetNotificationAtIndex(int index)
        {
            Notification notification = null;
            // Returns null for an index at or past the end. For example, index 20 with 20 stored
            // notifications gives null, and callers then do nothing.
            if (NotificationsList != null && NotificationsList.Count > index) {
                notification = NotificationsList[index];
            }
            return notification;
        }

        void Load(Action<NotificationFeed> callback)
        {
            // Each request sends the cursor, the page size and the field list. A reply that
            // arrives after Dispose is ignored, so it cannot reach a torn-down view.
            SelbevioServices.WebService.GetNotifications(response => {
                if (!Disposed) {
                    // The callback runs only for a usable result, otherwise the loading indicators
                    // are hidden; the view state is still updated for a failed response that has
                    // a null result, which shows Error.
                    var success = response != null && response.Success && response.Result != null;
                    if (success) {
                        callback(response.Result);
                    } else {
                        View.ShowDragLoadingIndicator = false;
                        View.ShowScrollLoadingIndicator = false;
                    }
                    // GetState runs after the callback, so the Empty check sees NotificationsList
                    // after the new rows have been added.
                    if (response != null) {
                        View.State = GetState(response.Result);
                    }
                }
            }, last_seen_id, page_size, NOTIFICATION_EXTRAS);
        }

        void SetList(NotificationFeed notificationFeed)
        {
            if (notificationFeed != null) {
                last_seen_id = notificationFeed.LastSeenId;
                NotificationsList.Clear();
                var viewModels = ConvertToViewModels(notificationFeed.Notifications, notification => NotificationsList.Add(notification));
                View.SetListItems(viewModels);
            }
            
            // Loading a whole list marks the notifications as read: the unread count is set to
            // zero and the count display is refreshed.
            if (Session.CurrentUser != null) {
                Session.CurrentUser.UnreadNotificationsCount = 0;
                Session.NotificationMonitor.UpdateNotificationCountUI();
            }
        }

        void AddRangeToList(NotificationFeed notificationFeed)
        {
            if (notificationFeed != null) {
                last_seen_id = notificationFeed.LastSeenId;
                // Both lists are appended in step, so an empty page adds nothing and moves only
                // the cursor.
                var viewModels = ConvertToViewModels(notificationFeed.Notifications, notification => NotificationsList.Add(notification));
                View.AddRangeToList(viewModels);
            }
        }

        IList<NotificationListItem> ConvertToViewModels(IList<Notification> notifications, Action<Notification> afterViewModelCreated)
        {
            var viewModels = new List<NotificationListItem>();

            if (notifications != null) {
                foreach (Notification item in notifications) {
                    var viewModel = NotificationListItem.Create(item);
                    // Rows whose PrimaryText is null or empty are dropped together with their
                    // notification, which keeps the indexes aligned. For example, 20 notifications
                    // with 2 that have no text give 18 rows and 18 list entries.
                    if (!String.IsNullOrEmpty(viewModel.PrimaryText)) {
                        viewModels.Add(viewModel);
                        afterViewModelCreated(item);
                    }
                }
            }
            
            return viewModels;
        }

        ListViewState GetState(NotificationFeed notificationFeed)
        {
            // The checks run in order. A null feed is Error, and an empty NotificationsList is
            // Empty even if the feed reports errors. Otherwise IsLoaded with HasErrors is Error,
            // IsLoaded alone is Loaded, and anything else is Loading.
            if (notificationFeed == null) {
                return ListViewState.Error;
            } else if (NotificationsList != null && NotificationsList.Count == 0) {
                return ListViewState.Empty;
            } else if (notificationFeed.IsLoaded) {
                if (notificationFeed.HasErrors) {
                    return ListViewState.Error;
                } else {
                    return ListViewState.Loaded;
                }
            } else {
                return ListViewState.Loading;
            }
        }
        
        void NavigateToSource(Source source)
        {
            if (source == null) {
                return;
            }
            
            // A track opens the source list for its AlbumKey with EXTRAS_TYPE "a", with the track
            // selected. Stations and live radio streams go through NavigateToOrPlaySource with the
            // catalog flag, and any unmatched source opens ISourceListView directly.
            var track = source as Track;
            if (track != null) {
                var extras = new Dictionary<string, string> {
                    { NavigationManager.EXTRAS_KEY, track.AlbumKey },
                    { NavigationManager.EXTRAS_TYPE, "a" },
                    { NavigationManager.EXTRAS_SELECTED_KEY, track.ObjectKey }
                };
                NavigationManager.Navigate(typeof(ISourceListView), extras);
            } else if (source is Station) {
                NavigationManager.NavigateToOrPlaySource(source, can_navigate_to_station_catalog);
            } else if (source is Artist) {
                NavigationManager.Navigate(typeof(IArtistView), source);
            } else if (source is Label) {
                NavigationManager.Navigate(typeof(ILabelView), source);
            } else if (source is LiveRadioStream) {
                NavigationManager.NavigateToOrPlaySource(source, can_navigate_to_station_catalog);
            } else {
                NavigationManager.Navigate(typeof(ISourceListView), source);
            }
        }

    }
}
