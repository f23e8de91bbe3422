/*
 * Reflects the shared offline sync engine in an ongoing progress notification and in wake and
 * Wi-Fi locks. Engine property, state and controller events reach the handlers subscribed in the
 * constructor; state and controller events refresh both the notification and the locks, while
 * progress and source changes only touch the notification. Locks are taken while syncing or
 * waiting and released five minutes after sync stops, through a deferred re-check of the state.
 * Redraws are limited to one per three seconds unless forced, and source icons load
 * asynchronously, with the last resolved icon cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Net.Wifi;
using Android.Widget;

using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Local.Sync;
using Syroza.Android.UI.Drawables;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Data;
using Selbevio.Android.Extensions;
using Hyena;
using Vernacular;

namespace Selbevio.Android.Services
{
	/// <summary>
	/// <para>
	/// Syncs a user's offline content locally, per their choices.
	/// </para>
	/// </summary>
	class SyncService : ISelbevioPluginService
	{
		private const string TAG = "SyncService";
		/// <summary>
		/// The same value also serves as the progress bar maximum and as the progress that counts
		/// as finished, so progress runs from 0 to 100.
		/// </summary>
		private const int NOTIFICATION_ID = 100;
		
		SelbevioMasterService context;
		NotificationManager notification_manager;
		Notification progress_notification;
		
		SyncEngine sync_engine;
		/// <summary>
		/// Starting at MinValue lets the first unforced update through the throttle.
		/// </summary>
		DateTime ui_last_updated = DateTime.MinValue;

		readonly TimeSpan UI_UPDATE_THRESHOLD = TimeSpan.FromSeconds (3);
		readonly TimeSpan LOCK_UPDATE_DELAY = TimeSpan.FromMinutes (5);
		
		/// <summary>
		/// Pairs the last source icon URI with the content URI it resolved to, so the same source
		/// reuses it without another image lookup.
		/// </summary>
		KeyValuePair<System.Uri, global::Android.Net.Uri> last_icon_path;
		
		PowerManager.WakeLock wake_lock;
		WifiManager.WifiLock wifi_lock;

		public SyncService (SelbevioMasterService service)
		{
			context = service;
			
			PowerManager pm = (PowerManager)context.GetSystemService(Context.PowerService);
			wake_lock = pm.NewWakeLock(WakeLockFlags.Partial, "SyncService-wake");
			// Non-reference-counted, so one Release frees the lock however many times UpdateLocks
			// has acquired it.
			wake_lock.SetReferenceCounted(false);

			WifiManager wm = (WifiManager)context.GetSystemService(Context.WifiService);
			wifi_lock = wm.CreateWifiLock(Application.WifiLockMode, "SyncService-wifi");
			wifi_lock.SetReferenceCounted(false);
			
			notification_manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
			
			sync_engine = Session.OfflineSync.SyncEngine;
			sync_engine.PropertyChanged += OnSyncCoordinatorPropertyChanged;
			sync_engine.SyncStateChanged += OnSyncCoordinatorStateChanged;
			sync_engine.Controller.Updated += OnSyncControllerUpdated;
		}
		
		public void OnDestroy ()
		{
			sync_engine.PropertyChanged -= OnSyncCoordinatorPropertyChanged;
			sync_engine.SyncStateChanged -= OnSyncCoordinatorStateChanged;
			sync_engine.Controller.Updated -= OnSyncControllerUpdated;
			
			CancelSyncNotification();
			
			if (wifi_lock.IsHeld) {
				Log.Info (TAG, "Releasing wifi lock");
				wifi_lock.Release();
			}
			if (wake_lock.IsHeld) {
				Log.Info (TAG, "Releasing wake lock");
				wake_lock.Release();
			}
		}
		
		void OnSyncCoordinatorPropertyChanged (object sender, PropertyChangedEventArgs args)
		{
			switch (args.PropertyName) {
				case "Progress":
					// Progress of 100 removes the notification; lower values are unforced updates
					// and so fall under the three-second throttle.
					if (sync_engine.Progress == SyncService.NOTIFICATION_ID)
						CancelSyncNotification ();
					else
						ShowSyncNotification (true, false);
					break;
				case "CurrentSource":
					// A new source forces a redraw so its name and icon appear at once.
					if (sync_engine.CurrentSource != null)
						ShowSyncNotification (false, true, true);
					break;
			}
		}

		void OnSyncCoordinatorStateChanged (SyncState oldstate, SyncState newstate)
		{
			UpdateSyncNotification ();
			UpdateLocks ();
		}

		void OnSyncControllerUpdated ()
		{
			UpdateSyncNotification ();
			UpdateLocks ();
		}
		
		void UpdateLocks (bool unlockImmediately = false)
		{
			var state = sync_engine.State;;
			switch (state) {
				case SyncState.Waiting:
				case SyncState.Syncing:
					Log.Info (TAG, "Grabbing wake and wifi locks");
					wake_lock.Acquire ();
					wifi_lock.Acquire ();
					break;
                case SyncState.Idle:
				case SyncState.Unavailable:
				case SyncState.Stopping:
					// The deferred call re-reads the state after LOCK_UPDATE_DELAY, so if syncing
					// resumed within those five minutes it takes the locks again instead of
					// releasing them.
					if (unlockImmediately) {
						if (wifi_lock.IsHeld) {
							Log.Info (TAG, "Releasing wifi lock");
							wifi_lock.Release ();
						}
						if (wake_lock.IsHeld) {
							Log.Info (TAG, "Releasing wake lock");
							wake_lock.Release ();
						}
					} else {
						Log.Info (TAG, "Deferring lock update");
						Future.ScheduleOnce(LOCK_UPDATE_DELAY, () => UpdateLocks (true), ThreadAssist.ProxyToMain);
					}
					break;
				default:
					Log.Warning (TAG, "Unknown sync state {0}", state);
					break;
			}
		}

		void UpdateSyncNotification ()
		{
			var state = sync_engine.State;
			switch (state) {
				case SyncState.Stopping:
                case SyncState.Unavailable:
				case SyncState.Idle:
					CancelSyncNotification ();
					break;
				case SyncState.Syncing:
				case SyncState.Waiting:
					ShowSyncNotification (true, true, true);
					break;
				default:
					Log.Warning (TAG, "Unknown sync state {0}", state);
					break;
			}
		}

		void ShowSyncNotification (bool updateProgress = true, bool updateSource = false, bool force = false)
		{
			// Example: after a redraw at 10:00:00, an unforced call at 10:00:02 returns here,
			// while one at 10:00:03 proceeds.
			if (!force && DateTime.Now - ui_last_updated < UI_UPDATE_THRESHOLD)
				return;
			
			if (progress_notification == null)
				InitializeProgressNotification ();

			// && binds tighter than ||, so a progress update always counts, while a source update
			// counts only when a source is set.
			bool shouldUpdate = updateProgress || updateSource && sync_engine.CurrentSource != null;

			if (shouldUpdate) {
				progress_notification.ContentView = new RemoteViews (context.PackageName, Resource.Layout.sync_progress_notification);
				// The maximum is NOTIFICATION_ID (100), and false makes the bar determinate.
				progress_notification.ContentView.SetProgressBar (Resource.Id.progress, SyncService.NOTIFICATION_ID, sync_engine.Progress, false);
			}

			// The notification is posted only while a source is current; without one, the else
			// branch cancels it, even on a progress update.
			if (shouldUpdate && sync_engine.CurrentSource != null) {
				var source = sync_engine.CurrentSource;
				string text = Catalog.Format(Catalog.GetString("Downloading {0}", "{0} is the name of a source (album, song, playlist, etc.)"), source.Name);
				
				progress_notification.ContentView.SetTextViewText (Resource.Id.text, text);
				
				var uri = source.IconUri;

				// A cache hit reuses the resolved content URI and skips the image lookup.
				if (object.Equals(last_icon_path.Key, uri)) {
					 progress_notification.ContentView.SetImageViewUri (Resource.Id.icon, last_icon_path.Value);
				} else {
					int height = context.Resources.GetDimensionPixelSize (Resource.Dimension.notification_icon_height);
	                int width = context.Resources.GetDimensionPixelSize (Resource.Dimension.notification_icon_width);
	                
					progress_notification.ContentView.SetImageViewResource (Resource.Id.icon, Resource.Drawable.default_square_album_48dp_color);
					// The placeholder shows until this callback runs. It drops the result if no
					// path came back, the notification was cancelled meanwhile, or the engine has
					// moved to another source. Otherwise it caches the mapping and re-shows with
					// force set, and that call takes the cache branch, so it does not repeat.
					Session.Images.GetPath (uri, width, height, (imageUri, path, cancelled) => {
						var source2 = sync_engine.CurrentSource;
						var uri2 = source2 == null ? null : source2.IconUri;
					    if (null == path || progress_notification == null || !object.Equals(uri2, imageUri))
					        return;
					    var uri3 = SelbevioImagesProvider.GenerateUriForImage(source, width, height);
					    last_icon_path = new KeyValuePair<System.Uri, global::Android.Net.Uri>(imageUri, uri3);
					    Log.Error (TAG, "Recursively showing sync notification!");
					    ThreadAssist.ProxyToMainAlways(() => ShowSyncNotification(false, true, true));
					});
				}

				notification_manager.SafeNotify (SyncService.NOTIFICATION_ID, progress_notification);
				// The throttle clock only advances when a notification is actually posted.
				ui_last_updated = DateTime.Now;
			} else if (sync_engine.CurrentSource == null) {
				CancelSyncNotification ();
			}
		}

		void CancelSyncNotification ()
		{
			notification_manager.Cancel (SyncService.NOTIFICATION_ID);
			progress_notification = null;
		}

		void InitializeProgressNotification ()
		{
			progress_notification = new Notification (Resource.Drawable.status_icon_51,
				Catalog.GetString ("[product_name] is downloading your music"));
			// OngoingEvent keeps the notification from being swiped away, and OnlyAlertOnce limits
			// alerts to its first posting.
			progress_notification.Flags = NotificationFlags.OngoingEvent | NotificationFlags.OnlyAlertOnce;
			progress_notification.ContentView = new RemoteViews (context.PackageName, Resource.Layout.sync_progress_notification);
			
			
			// Tapping opens GeneralFragmentActivity with extras that select the sync manager view;
			// NewTask is required to start an activity from a service.
			var i = new Intent(context, typeof (Selbevio.Android.Activities.GeneralFragmentActivity));
			i.PutExtra("shouldReplaceFragmentContainerWithThisType", typeof (ISyncManagerView).AssemblyQualifiedName);
			i.PutExtra(Syroza.Selbevio.UI.NavigationManager.EXTRAS_SELECT_NAVIGATION_ROW, typeof(ISyncManagerView).Name);
			i.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
			
			progress_notification.ContentIntent = PendingIntent.GetActivity(context, i.GetHashCode(), i, 0);
		}
		
		public void HandleCommand (Intent intent, int startId)
		{
		}
		
		public void OnForegroundStateChanged (bool isForeground)
		{
		}
		
		public void OnSessionStatusChanged (object sender, Syroza.Selbevio.Net.Secret.SessionStatusArgs eventArgs)
		{
		}
		
	}
}
