/*
 * Builds and refreshes the ongoing player notification from a RemoteViewsData snapshot, and builds
 * a separate error notification. UpdateNotification builds or reuses a notification through
 * GetPlayerNotification. That fills a small RemoteViews and, on SDK 16 or higher, a large one,
 * with play/pause, skip, previous and stop buttons wired to player actions. Album art is then
 * attached either at once from a previously resolved content uri or later from the image store,
 * whose callbacks set the image, post the notification and report the resolved uri. The image
 * setters write into views the notification already holds, so the views must be built before any
 * image is applied.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Support.V4.App;
using Hyena;
using Android.Graphics;
using Selbevio.Android.Extensions;
using Uri = Android.Net.Uri;

namespace Selbevio.Android.Player
{
	public static class PlayerNotificationHelper
	{
		/// <summary>
		/// Log tag used by every Log call in this class.
		/// </summary>
		static readonly string TAG = "PlayerNotificationHelper";

        /// <summary>
        /// Passed as the extra argument to CreatePlayerAction, and only for the close buttons of
        /// both views.
        /// </summary>
        public static readonly int STOP_PLAYBACK = 22111990;
		// On android pre stock 4.0 the notification setContent with images
		// is really slow and causes playback lag.
		// http://developer.android.com/about/versions/android-4.0-highlights.html
        public static bool SupportsLargeContentView { get { return (int)Build.VERSION.SdkInt >= 16; } }

		// Internal PendingIntents in Notifications are not supported below Honeycomb
		// which android claims as
		// "It's a security flaw to allow a notification to expand a private PendingIntent. On older platforms where this
		// is not supported we hide the actions."
		// http://stackoverflow.com/questions/9223359/setting-broadcast-pending-intent-success-broader-perspective/9233487#9233487
		// http://androidxref.com/3.0_r1/xref/frameworks/base/core/java/android/app/Notification.java#1147
		// http://androidxref.com/4.1.1_r1/xref/frameworks/base/core/java/android/app/Notification.java#1143
		// Added in API level 11 (Android 3.0) android.app.PendingIntent otherPendingIntent --- pre 3.0 we don't show actions
        public static bool SupportsInternalPIs { get { return (int)Build.VERSION.SdkInt >= 11; } }

        /// <summary>
        /// Returns null without touching anything when SupportsInternalPIs is false. Otherwise the
        /// text and buttons are rebuilt at once, and the returned notification may still lack its
        /// image. The image arrives in a store callback that posts the notification itself with
        /// SafeNotify. The cache-hit path and a null IconUri post nothing from this method.
        /// </summary>
        public static Notification UpdateNotification(Context context, RemoteViewsData remoteViewSource, 
            System.Collections.Generic.KeyValuePair<System.Uri, Uri> lastIconPath, Notification reuseNotification, Action<System.Collections.Generic.KeyValuePair<System.Uri, Uri>> completed)
        {
            // Stays null if GetPlayerNotification throws; SetNotificationImage then returns at
            // once for a null notification.
            var notification = null as Notification;

            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            if (SupportsInternalPIs)
            {
                Log.Info(TAG, "Updating notification, playing = {0}", remoteViewSource.IsPlaying);
                // Build errors are logged and swallowed, so the image step and the
                // error-notification cancel still run.
                try
                {
                    notification = GetPlayerNotification(context, remoteViewSource, reuseNotification);
                }
                catch (System.Exception xcp)
                {
                    Log.Error(TAG, xcp, "UpdateNotification: Could not get/update notification");
                }


                // Reuses lastIconPath.Value only when the key equals the current IconUri, the
                // store is available and raw uris are not in use. Example: a second update for the
                // same IconUri sets the image straight from the earlier content uri with no fetch.
                // A null Value there gives the placeholder.
                if (System.Object.Equals(lastIconPath.Key, remoteViewSource.IconUri) && Syroza.Selbevio.Session.Images.StoreAvailable && !remoteViewSource.UseRawUri)
                {
                    // then we already have the image and don't need to call out for it
                    SetNotificationImage(context, notification, lastIconPath.Value);
                }
                else
                {
                    // Size follows SupportsLargeContentView: large dimensions on SDK 16 or higher,
                    // small ones otherwise. The same width and height go into the generated
                    // content uri, so it matches the requested image.
                    var requestHeight = GetNotificationIconRequestHeight(context);
                    var requestWidth = GetNotificationIconRequestWidth(context);

                    // With no IconUri nothing is fetched and no image is set on the freshly built
                    // views.
                    if (remoteViewSource.IconUri != null)
                    {
                        // Use provider to get image files as this is very convenient, but we have to make sure the images exist
                        if (Syroza.Selbevio.Session.Images.StoreAvailable && !remoteViewSource.UseRawUri)
                        {
                            // Store path: the callback receives a file path, but the views are
                            // pointed at a generated provider uri, not at that path.
                            Syroza.Selbevio.Session.Images.GetPath(remoteViewSource.IconUri, 
                                requestWidth, requestHeight,
                                (uri, path, cancelled) =>
                                {
                                    // Runs after UpdateNotification has returned; notification and
                                    // notificationManager are captured from this call.
                                    var actualContentUri = 
                                        SetNotificationIcon(context, notification, remoteViewSource, requestWidth, requestHeight, path: path);

                                    // Posts under PLAYER_NOTIFICATION_ID, so it replaces the
                                    // current player notification instead of adding another.
                                    notificationManager.SafeNotify(Services.PlayerService.PLAYER_NOTIFICATION_ID, notification);

                                    // The pair (requested uri, generated content uri) has the
                                    // lastIconPath type, so handing it back on the next call lets
                                    // the cache-hit branch skip the fetch.
                                    if (completed != null) { completed(new System.Collections.Generic.KeyValuePair<System.Uri, Uri>(uri, actualContentUri)); }
        
                                    return;
                                });
                        }
                        else if (remoteViewSource.UseRawUri)
                        {
                            // Raw-uri path: the image is loaded without size arguments and
                            // delivered as a drawable.
                            Syroza.Selbevio.Session.Images.GetFromRawUri(remoteViewSource.IconUri,
                                (uri, bitmapDrawable, cancelled) =>
                                {
                                    // The second argument false gives an immutable copy in the
                                    // source bitmap's config; the copy, not the store's bitmap,
                                    // goes into the views.
                                    var bmp = bitmapDrawable.Bitmap.Copy(bitmapDrawable.Bitmap.GetConfig(), false);

                                    var actualContentUri = SetNotificationIcon(context, notification, remoteViewSource, requestWidth, requestHeight,
                                        bitmap: bmp);

                                    notificationManager.SafeNotify(Services.PlayerService.PLAYER_NOTIFICATION_ID, notification);

                                    if (completed != null) { completed(new System.Collections.Generic.KeyValuePair<System.Uri, Uri>(uri, actualContentUri)); }

                                    return;
                                });
                        }
                        else
                        {
                            // else we have to return the bitmap - makes a copy because android somehow buggers the foreign bitmap
                            Syroza.Selbevio.Session.Images.Get(remoteViewSource.IconUri, requestWidth, requestHeight,
                                (uri, bitmapDrawable, cancelled) =>
                                {
                                    // The same immutable copy as the raw-uri path, here for a
                                    // store image fetched at the requested size.
                                    var bmp = bitmapDrawable.Bitmap.Copy(bitmapDrawable.Bitmap.GetConfig(), false);

                                    var actualContentUri = SetNotificationIcon(context, notification, remoteViewSource, requestWidth, requestHeight, 
                                        bitmap: bmp);
                                    
                                    notificationManager.SafeNotify(Services.PlayerService.PLAYER_NOTIFICATION_ID, notification);

                                    if (completed != null) { completed(new System.Collections.Generic.KeyValuePair<System.Uri, Uri>(uri, actualContentUri)); }

                                    return;
                                });
                        }
                    }
                }

                // cancel any error notification
                notificationManager.Cancel(Services.PlayerService.PLAYER_ERROR_NOTIFICATION_ID);
            }

			// Returned before any image callback has run.
			return notification;
		}

        /// <summary>
        /// Chooses how the image reaches the views: a path leads to the generated content uri, and
        /// a bitmap is set directly. With neither, nothing is set and null is returned.
        /// </summary>
        static Uri SetNotificationIcon(Context context, Notification notification, RemoteViewsData remoteViewSource, 
            int width, int height, string path = null, Bitmap bitmap = null)
        {
            Uri actualContentUri = null;

            // The uri is generated from ObjectKey and the requested size even in the bitmap case,
            // so completed always gets a uri when an image was delivered.
            if (path != null || bitmap != null)
            {
                // Generate a new 'fake' uri for remote views that need images
                actualContentUri = Data.SelbevioImagesProvider.GenerateUriForImage(
                    remoteViewSource.ObjectKey,
                    width, height);
            }

            if (path != null)
            {
                // path only selects this branch; its value is not used further here.
                SetNotificationImage(context, notification, actualContentUri);
            }
            else if (bitmap != null)
            {
                SetNotificationImage(context, notification, bitmap);
            }

            return actualContentUri;
        }

        /// <summary>
        /// With a non-null notification, only its content views are replaced and the same object is
        /// returned. The small icon, ticker, content intent and flags stay as first built.
        /// </summary>
        public static Notification GetPlayerNotification(Context context, RemoteViewsData remoteViewSource, 
            Notification playerNotification)
        {
			if (playerNotification != null) {
                UpdatePlayerNotification(context, playerNotification, remoteViewSource);
                return playerNotification;
			}

			playerNotification = null;

			var intent = new Intent(context, typeof(Activities.GeneralFragmentActivity));
            // The extra names the fragment type the activity should show, as an assembly-qualified
            // type name.
            intent.PutExtra("shouldReplaceFragmentContainerWithThisType", typeof(Syroza.Selbevio.UI.Views.IPlayerView).AssemblyQualifiedName);
			intent.AddFlags (ActivityFlags.ClearTop); // we use clear top which brings any existing activties up to the view we need - instead of creating a new activity
			// The request code is the new Intent's hash. UpdateCurrent makes a matching existing
			// PendingIntent take this intent's extras.
			var contentIntent = PendingIntent.GetActivity(context, intent.GetHashCode(), intent,
				PendingIntentFlags.UpdateCurrent);

			// The UI for the notification depends on the Android version
			// Honeycomb introduces RemoteViews
			// We only support Player Notification with big content view on > ICS
			// Because before 4.0 the UI is slow - minus point to HTC for not supporting internal PI's in API 8 - their notification just doesn't have PI actions!
			// http://developer.android.com/about/versions/android-4.0-highlights.html
			// http://developer.android.com/guide/topics/ui/notifiers/notifications.html#CustomNotification

			var builder = new NotificationCompat.Builder(context);
			builder.SetSmallIcon(Resource.Drawable.ic_notif);
            builder.SetTicker(new Java.Lang.String(remoteViewSource.Title));
			builder.SetContentIntent(contentIntent);
			// Ongoing together with OnlyAlertOnce keeps the notification pinned and stops later
			// updates from alerting again.
			builder.SetOngoing(true);
			builder.SetOnlyAlertOnce (true);

			playerNotification = builder.Build ();
            // Set after Build, so the custom small layout replaces whatever content view the
            // builder produced.
            playerNotification.ContentView = CreateSmallContentView(context, remoteViewSource);

            // prevents the user from dismissing the notification when the service is running
            playerNotification.Flags |= NotificationFlags.NoClear;

			// http://developer.android.com/guide/topics/ui/notifiers/notifications.html#CustomExpandedView	
            if (SupportsLargeContentView)
            {
                // High priority is set only on the large-view path.
                playerNotification.Priority = (int)NotificationPriority.High;
                playerNotification.BigContentView = CreateLargeContentView(context, remoteViewSource);
            }
	
			return playerNotification;
        }

        static void UpdatePlayerNotification(Context context, Notification playerNotification, RemoteViewsData remoteViewSource)
        {
            playerNotification.ContentView = CreateSmallContentView(context, remoteViewSource);

            if (SupportsLargeContentView)
            {
                playerNotification.BigContentView = CreateLargeContentView(context, remoteViewSource);
            }
        }


        /// <summary>
        /// Builds the expanded layout. Its only callers invoke it when SupportsLargeContentView
        /// holds, the same condition every BigContentView access in this class checks.
        /// </summary>
        static RemoteViews CreateLargeContentView(Context context, RemoteViewsData remoteViewSource)
        {
            // IsRemote is passed to every CreatePlayerAction call in this view.
            var remote = remoteViewSource.IsRemote;
            var remoteViews = new RemoteViews("com.selbevio.android.ui", Resource.Layout.notification_playing_large);

            var notificationTransportHeader = Vernacular.Catalog.GetString("[product_name] - Now Playing", "[product_name] - Now Playing notification text");

            // The casting header is checked only outside the background process; there the default
            // header stays.
            if (!Syroza.Selbevio.Session.IsInBackgroundProcess && Syroza.Selbevio.ImplementationContainer<Syroza.Selbevio.Connect.IConnectSession>.Implementation.IsCasting)
            {
                var chromecastTransportHeader = Vernacular.Catalog.GetString("[product_name] - Casting to {0}", "{0} is the name of the chromecast device");
                notificationTransportHeader = Vernacular.Catalog.Format(chromecastTransportHeader, Syroza.Selbevio.ImplementationContainer<Syroza.Selbevio.Connect.IConnectSession>.Implementation.SelectedDeviceName);
            }

            remoteViews.SetTextViewText(Resource.Id.notification_large_text_top, notificationTransportHeader);
            remoteViews.SetTextViewText(Resource.Id.notification_large_title, remoteViewSource.Title);
            remoteViews.SetTextViewText(Resource.Id.notification_large_subtitle, remoteViewSource.Subtitle);

            // The button image and command both follow IsPlaying. While playing, it shows the
            // not-playing image (the live variant when IsLive) and sends Pause; otherwise it shows
            // the playing image and sends Play.
            var playPauseImageNotPlaying = remoteViewSource.IsLive ? Resource.Drawable.player_not_playing_live : Resource.Drawable.player_notplaying_btn;
            var cmd = remoteViewSource.IsPlaying ? Syroza.Selbevio.Ipc.Messages.PlayerCommand.Pause : Syroza.Selbevio.Ipc.Messages.PlayerCommand.Play;
            var playPauseImage = remoteViewSource.IsPlaying ? playPauseImageNotPlaying : Resource.Drawable.player_playing_btn;

            remoteViews.SetOnClickPendingIntent(Resource.Id.notification_large_play, Widget.PlayerWidgetBase.CreatePlayerAction(remote, context, cmd));
            remoteViews.SetImageViewResource(Resource.Id.notification_large_play, playPauseImage);

            // Free-radio users and live streams lose the fav button: its background and click are
            // cleared and it shows the not-liked image.
            if ((Syroza.Selbevio.Session.CurrentUser != null && Syroza.Selbevio.Session.CurrentUser.IsFreeRadio) || remoteViewSource.IsLive)
            {
                // Here we modify the prev/skip button and assume that we don't show the prev btn in this case, as the 
                // prev icon looks dodgy as its replacing the star icon
                // Also here we remove any click events
                remoteViews.SetInt(Resource.Id.notification_large_fav, "setBackgroundResource", 0);
                remoteViews.SetOnClickPendingIntent(Resource.Id.notification_large_fav, null);
                // The skip click is cleared first; the else branch below wires it again when
                // skipping is allowed.
                remoteViews.SetOnClickPendingIntent(Resource.Id.notification_large_skip, null);
                remoteViews.SetImageViewResource(Resource.Id.notification_large_fav, Resource.Drawable.player_not_liked_btn);

                // Example: a free-radio user on a station with CanStationSkip true keeps a working
                // skip. With it false, or on any live stream, skip is disabled.
                if ((remoteViewSource.IsStation && !remoteViewSource.CanStationSkip) || remoteViewSource.IsLive)
                {
                    remoteViews.SetImageViewResource(Resource.Id.notification_large_skip, Resource.Drawable.player_not_skip_icon);
                    remoteViews.SetInt(Resource.Id.notification_large_skip, "setBackgroundResource", 0);
                    remoteViews.SetOnClickPendingIntent(Resource.Id.notification_large_skip, null);
                }
                else
                {
                    remoteViews.SetOnClickPendingIntent(Resource.Id.notification_large_skip, Widget.PlayerWidgetBase.CreatePlayerAction(remote, context, Syroza.Selbevio.Ipc.Messages.PlayerCommand.SkipNext));
                    remoteViews.SetInt(Resource.Id.notification_large_skip, "setBackgroundResource", Resource.Drawable.highlight_blue_gradient);
                    remoteViews.SetImageViewResource(Resource.Id.notification_large_skip, Resource.Drawable.player_skip_btn_small);
                }

            }
            else
            {
                remoteViews.SetInt(Resource.Id.notification_large_skip, "setBackgroundResource", Resource.Drawable.highlight_blue_gradient);
                remoteViews.SetInt(Resource.Id.notification_large_fav, "setBackgroundResource", Resource.Drawable.highlight_blue_gradient);
                // In this branch the fav view shows the like image but sends SkipPrevious.
                remoteViews.SetOnClickPendingIntent(Resource.Id.notification_large_fav, Widget.PlayerWidgetBase.CreatePlayerAction(remote, context, Syroza.Selbevio.Ipc.Messages.PlayerCommand.SkipPrevious));
                remoteViews.SetOnClickPendingIntent(Resource.Id.notification_large_skip, Widget.PlayerWidgetBase.CreatePlayerAction(remote, context, Syroza.Selbevio.Ipc.Messages.PlayerCommand.SkipNext));
                remoteViews.SetImageViewResource(Resource.Id.notification_large_fav, Resource.Drawable.player_like_btn);
                remoteViews.SetImageViewResource(Resource.Id.notification_large_skip, Resource.Drawable.player_skip_btn_small);
            }

            // Set after the branch, in every case, so the close button is wired whatever the user
            // or stream type.
            remoteViews.SetOnClickPendingIntent(Resource.Id.notification_large_close_btn, 
                Widget.PlayerWidgetBase.CreatePlayerAction(remote, context, Syroza.Selbevio.Ipc.Messages.PlayerCommand.Stop, STOP_PLAYBACK));

            return remoteViews;
        }

        /// <summary>
        /// A null message falls back to the token-expired text. AutoCancel removes the notification
        /// when it is tapped.
        /// </summary>
        public static Notification GetErrorNotification(Context context, string message = null)
		{
			var bodyTxt = message ?? Vernacular.Catalog.GetString("You have been logged out as our token has expired.");
			int icon = global::Android.Resource.Drawable.StatSysWarning;
			var noticationTxt = Vernacular.Catalog.GetString("[product_name] Playback Stopped!");

			// The pending intent wraps an empty intent with request code 0 and no flags.
			var pi = PendingIntent.GetActivity (context, 0, new Intent (), 0);

			var notification = new Notification (icon, noticationTxt);
			notification.Flags |= NotificationFlags.AutoCancel;
			// SetLatestEventInfo puts the title, body and pending intent into the standard
			// notification layout.
			notification.SetLatestEventInfo (context, noticationTxt, bodyTxt, pi);

			return notification;
		}

        /// <summary>
        /// Built for every player notification, but its buttons and top-right area are set up only
        /// when SupportsInternalPIs holds.
        /// </summary>
        static RemoteViews CreateSmallContentView(Context context, RemoteViewsData remoteViewSource)
        {
            var remote = remoteViewSource.IsRemote;
            var remoteViews = new RemoteViews("com.selbevio.android.ui", Resource.Layout.notification_playing_small);
            var notificationTransportHeader = Vernacular.Catalog.GetString("[product_name] - Now Playing", "[product_name] - Now Playing notification text");

            if (!Syroza.Selbevio.Session.IsInBackgroundProcess && Syroza.Selbevio.ImplementationContainer<Syroza.Selbevio.Connect.IConnectSession>.Implementation.IsCasting)
            {
                var chromecastTransportHeader = Vernacular.Catalog.GetString("[product_name] - Casting to {0}", "{0} is the name of the chromecast device");
                notificationTransportHeader = Vernacular.Catalog.Format(chromecastTransportHeader, Syroza.Selbevio.ImplementationContainer<Syroza.Selbevio.Connect.IConnectSession>.Implementation.SelectedDeviceName);
            }

            // Joins title and subtitle on one line; for example "Song" and "Artist" give "Song -
            // Artist".
            var title = Vernacular.Catalog.Format("{0} - {1}", remoteViewSource.Title, remoteViewSource.Subtitle);

            remoteViews.SetTextViewText(Resource.Id.notification_small_text_top, notificationTransportHeader);
            remoteViews.SetTextViewText(Resource.Id.notification_small_title, title);

            if (SupportsInternalPIs)
            {
                // Internal PendingIntents in Notifications are not supported below Honeycomb
                var cmd = remoteViewSource.IsPlaying ? Syroza.Selbevio.Ipc.Messages.PlayerCommand.Pause : Syroza.Selbevio.Ipc.Messages.PlayerCommand.Play;
                var playPauseImageNotPlaying = remoteViewSource.IsLive ? Resource.Drawable.player_not_playing_live_small : Resource.Drawable.player_notplaying_btn;
                var playPauseImage = remoteViewSource.IsPlaying ? playPauseImageNotPlaying : Resource.Drawable.player_playing_btn;

                remoteViews.SetOnClickPendingIntent(Resource.Id.notification_small_play, Widget.PlayerWidgetBase.CreatePlayerAction(remote, context, cmd));
                remoteViews.SetImageViewResource(Resource.Id.notification_small_play, playPauseImage);

                // Skip is disabled in the same cases as in the large view's nested checks: a live
                // stream, or a free-radio user on a station that cannot skip.
                if ((Syroza.Selbevio.Session.CurrentUser != null && Syroza.Selbevio.Session.CurrentUser.IsFreeRadio && remoteViewSource.IsStation && !remoteViewSource.CanStationSkip) || remoteViewSource.IsLive)
                {
                    remoteViews.SetImageViewResource(Resource.Id.notification_small_skip, Resource.Drawable.player_not_skip_icon);
                    remoteViews.SetInt(Resource.Id.notification_small_skip, "setBackgroundResource", 0);
                    remoteViews.SetOnClickPendingIntent(Resource.Id.notification_small_skip, null);
                }
                else
                {
                    remoteViews.SetInt(Resource.Id.notification_small_skip, "setBackgroundResource", Resource.Drawable.highlight_blue_gradient);
                    remoteViews.SetOnClickPendingIntent(Resource.Id.notification_small_skip, Widget.PlayerWidgetBase.CreatePlayerAction(remote, context, Syroza.Selbevio.Ipc.Messages.PlayerCommand.SkipNext));
                    remoteViews.SetImageViewResource(Resource.Id.notification_small_skip, Resource.Drawable.player_skip_btn_small);
                }

                remoteViews.SetOnClickPendingIntent(Resource.Id.notification_small_close_btn, 
                    Widget.PlayerWidgetBase.CreatePlayerAction(remote, context, Syroza.Selbevio.Ipc.Messages.PlayerCommand.Stop, STOP_PLAYBACK));

                // The top-right area is made visible only here, so without internal PIs it keeps
                // the layout's own visibility.
                remoteViews.SetViewVisibility(Resource.Id.notification_small_top_right, global::Android.Views.ViewStates.Visible);
            }

            return remoteViews;
        }

        /// <summary>
        /// Pixel height for the icon request, taken from the large or small dimension according to
        /// SupportsLargeContentView; pairs with the width method below.
        /// </summary>
        public static int GetNotificationIconRequestHeight(Context context)
        {
            return SupportsLargeContentView ? context.Resources.GetDimensionPixelSize(Resource.Dimension.notification_large_image_height)
                : context.Resources.GetDimensionPixelSize(Resource.Dimension.notification_image_height);
        }
        /// <summary>
        /// Pixel width, chosen by the same rule as the height.
        /// </summary>
        public static int GetNotificationIconRequestWidth(Context context)
        {
            return SupportsLargeContentView ? context.Resources.GetDimensionPixelSize(Resource.Dimension.notification_large_image_width)
                : context.Resources.GetDimensionPixelSize(Resource.Dimension.notification_image_width);
        }

		// Clockwork mod roms
		// don't seem to  support the content provider. .. setImageViewUri(int viewId, Uri uri) - yet our
		// images work! The 'performance' on CyanogenMod seems fine also.
		// http://stackoverflow.com/questions/9324294/android-notification-using-a-remoteview-and-a-custom-icon
		// http://stackoverflow.com/questions/5776851/load-image-into-view-from-url
        public static void SetNotificationImage(Context context, Notification notification, Uri contentUri)
        {
            // A null notification is ignored, a null uri restores the placeholder, and any
            // exception from the views is logged and swallowed.
            if (notification == null) { return; }

			try {
				if (contentUri != null) {
					notification.ContentView.SetImageViewUri (Resource.Id.notification_small_icon, contentUri);
					if (SupportsLargeContentView) {
						// BigContentView exists here because GetPlayerNotification and
						// UpdatePlayerNotification set it under the same SupportsLargeContentView
						// check.
						notification.BigContentView.SetImageViewUri (Resource.Id.notification_large_icon, contentUri);
					}
				} else {
					ResetImageToPlaceholder (notification); // no icon - set placeholder
				}
			}
			catch (System.Exception xcp) {
				Log.Error (TAG, xcp, "SetNotificationImage: Caught exception");
			}
		}
		
		// Bitmap is directly from the cache - the notification will copy so it's not needed afterwards!
		public static void SetNotificationImage(Context context, Notification notification, Bitmap bitmap)
		{
            // The same null, placeholder and exception handling as the uri overload.
            if (notification == null) { return; }
      
			try {							
				if (bitmap != null) {
					notification.ContentView.SetImageViewBitmap (Resource.Id.notification_small_icon, bitmap);
					if (SupportsLargeContentView) {
						notification.BigContentView.SetImageViewBitmap (Resource.Id.notification_large_icon, bitmap);
					}
				} else {
					ResetImageToPlaceholder (notification); // no icon - set default notification placeholder
				}
			}			
			catch (System.Exception xcp) {
				Log.Error (TAG, xcp, "SetNotificationImage with bitmap: Caught exception");
			}		
		}

		/// <summary>
		/// Called only inside the try blocks of the two SetNotificationImage overloads, so an
		/// exception here is logged there.
		/// </summary>
		private static void ResetImageToPlaceholder(Notification notification)
		{
            notification.ContentView.SetImageViewResource(Resource.Id.notification_small_icon, Resource.Drawable.albumart_notification);
            if (SupportsLargeContentView)
            {
                notification.BigContentView.SetImageViewResource(Resource.Id.notification_large_icon, Resource.Drawable.albumart_notification);
            }
		}
	}
}
