/*
 * Routes a tapped push notification to the matching view. NavigateFromNotificationData records a
 * click metric and settles connectivity. It then maps the numeric notification type to a view
 * interface plus navigation extras. Next it either navigates at once or loads the Source for the
 * key and plays or opens it from the loaded model. The return value says whether a view type was
 * chosen, not whether navigation finished.
 */
using System;
using System.Collections.Generic;

using Hyena;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Updates;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Reporting;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI
{
    public static class PushNotificationRouter
    {
        private const string TAG = "PushNotificationRouter";

        /// <summary>
        /// Given some push notification data takes the object to the corresponding view
        /// </summary>
        public static bool NavigateFromNotificationData(int notificationType, string objectKey = null, string action = null)
        {
            Log.Info(TAG, "NavigateFromNotificationData notificationType = {0}, objectKey = {1}, action = {2}", notificationType, objectKey, action);

            // The click is recorded before the connectivity check, so it is logged even when the
            // method then returns false while offline.
            Session.Metrics.LogEvent(new PushNotificationClickedEvent{
                 NotificationType = notificationType,
                 ObjectKey = objectKey ?? string.Empty
            });

            // A user who went offline by choice but has a connection is brought back online; with
            // no network at all, a dialog is shown instead.
            if (Session.IsManuallyOfflineAndCanGoOnline)
            {
                Session.ForceConnectionAccessible();
            }
            else if (!Session.IsNetworkConnectionAvailable)
            {
                // Do not navigate, and show dialog
                var text = Vernacular.Catalog.GetString("Can't show content while offline.", null);
                DialogManager.Show(text, true);
                return false;
            }

            var navigationType = default(Type);
            // Every navigation from a push marks its target as a top view.
            var extras = new Dictionary<String, String> { { NavigationManager.EXTRAS_TOP_VIEW, Boolean.TrueString } };

            // The int is cast straight to NotificationType. Any value not listed, such as
            // CommentLike, logs an error and leaves navigationType null, so the method returns
            // false.
            switch ((NotificationType)notificationType)
            {
                case NotificationType.UserFollowed:
                case NotificationType.TwitterFriendJoined:
                case NotificationType.FacebookFriendJoined:
                    navigationType = typeof(IUserView);
                    // Without a key, the current user's own profile opens. With neither a key nor
                    // a current user, the user view opens without a key.
                    if (!String.IsNullOrEmpty(objectKey))
                    {
                        extras.Add(NavigationManager.EXTRAS_KEY, objectKey);
                    }
                    else if (Session.CurrentUser != null)
                    {
                        // In this case we show the current user profile
                        extras.Add(NavigationManager.EXTRAS_KEY, (string)Session.CurrentUser.ObjectKey);
                    }
                    // FOLLOW_ACTION asks the user view to follow the profile it shows.
                    if (action == "FOLLOW_ACTION")
                    {
                        extras.Add(NavigationManager.EXTRAS_FOLLOW_USER, Boolean.TrueString);
                    }
                    break;
                case NotificationType.SubscribedToPlaylist:
                case NotificationType.ReviewedPlaylist:
                case NotificationType.AddedSongToPlaylist:
                    // Playlist notifications need a key. The "p" type set here later sends them
                    // straight to the playlist view without loading a model.
                    if (!String.IsNullOrEmpty(objectKey))
                    {
                        navigationType = typeof(IPlaylistView);
                        extras.Add(NavigationManager.EXTRAS_TYPE, "p");
                        extras.Add(NavigationManager.EXTRAS_KEY, objectKey);
                    }
                    break;
                case NotificationType.CommentReply:
                case NotificationType.CommentAlsoReplied:
                    if (!String.IsNullOrEmpty(objectKey))
                    {
                        navigationType = typeof(ICommentThreadView);
                        extras.Add(NavigationManager.EXTRAS_KEY, objectKey);
                    }
                    break;
                case NotificationType.ItemShared:
                    // Shared items get no type or key here; both are worked out after the Source
                    // loads.
                    navigationType = String.IsNullOrEmpty(objectKey) ? null : typeof(ISourceListView);
                    break;
                default:
                    Log.Error(TAG, "Unkonwn notification type of: {0} key: {1}", notificationType, objectKey);
                    break;
            }

            // Navigate when the object is a user or comment
            if (navigationType == typeof(IUserView) || navigationType == typeof(ICommentThreadView))
            {
                NavigationManager.Navigate(navigationType, extras);
            }
            else if (navigationType == typeof(ISourceListView) || navigationType == typeof(IPlaylistView))
            {
                // PLAY_ACTION plays the source instead of opening a view and returns true before
                // the model has loaded; a null model is ignored.
                if (action == "PLAY_ACTION")
                {
                    // objectKey is non-empty here, because both source view types are chosen only
                    // when a key was given.
                    Session.ObjectModels.Get<Source>(new ObjectKey(objectKey), delegate(Source model)
                    {
                        if (model != null)
                        {
                            NavigationManager.PlaySource(model, -1, false, false);
                        }
                    }, ObjectModelLoadBehavior.PreferCache);
                    return true;
                }

                // Only the playlist case has set EXTRAS_TYPE, so shared items take the loading
                // branch.
                if (extras.ContainsKey(NavigationManager.EXTRAS_TYPE))
                {
                    // In this case the type is by default playlist or Source, just navigate there.
                    NavigationManager.Navigate(navigationType, extras);
                }
                else
                {
                    // Get the model key and navigate to Source list or if a tracks goes to its album and select it
                    Session.ObjectModels.Get<Source>(new ObjectKey(objectKey), delegate(Source model)
                    {
                        // Stations open in the stations view, using the key and type of the loaded
                        // model.
                        if (model is Station)
                        {
                            // Update the key with the real one returned by the service
                            extras[NavigationManager.EXTRAS_KEY] = (string)model.ObjectKey;
                            extras[NavigationManager.EXTRAS_TYPE] = (string)ObjectType.FromRealType(model.GetType(), false);
                            NavigationManager.Navigate(typeof(IStationsView), extras);
                        }
                        else if (model is Track)
                        {
                            // A track opens its album with type "a", and the track is selected by
                            // its own key.
                            var track = model as Track;
                            extras[NavigationManager.EXTRAS_KEY] = (string)track.AlbumKey;
                            extras[NavigationManager.EXTRAS_TYPE] = "a";
                            extras[NavigationManager.EXTRAS_SELECTED_KEY] = (string)model.ObjectKey;

                            NavigationManager.Navigate(navigationType, extras);
                        }
                        else
                        {
                            // Any other source is handed to the view as the loaded model.
                            NavigationManager.Navigate(navigationType, model, extras);
                        }
                    }, ObjectModelLoadBehavior.PreferCache);
                }
            }

            // True whenever a view type was chosen, even when navigation happens later in a load
            // callback or not at all.
            return navigationType != null;
        }
    }
}
