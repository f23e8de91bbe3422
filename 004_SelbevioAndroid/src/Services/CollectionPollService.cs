/*
 * Keeps the signed-in user's collection fresh by scheduling a repeating wall-clock alarm that
 * restarts the master service with a poll flag, and refreshing the collection when that flag comes
 * back. The constructor schedules the alarm, HandleCommand reacts to the flagged intent, and
 * OnDestroy cancels both the alarm and its pending intent.
 */
using System;
using Android.App;
using Android.Content;
using Syroza.Selbevio;
using Syroza.Selbevio.Local;
using Hyena;

namespace Selbevio.Android.Services
{
	public class CollectionPollService : ISelbevioPluginService
	{
		
		private const string TAG = "CollectionPollService";

		private const string POLL_COLLECTION_EXTRA = "pollCollection";

		private SelbevioMasterService context;
		private PendingIntent repeating_pending_intent;

		static readonly Random random = new Random ();

		public CollectionPollService (SelbevioMasterService masterService)
		{
			context = masterService;
			
			AlarmManager alarm = (AlarmManager)context.GetSystemService (Context.AlarmService);
			
			// attach an extra indicating to check the user's collection for new tracks
			Intent intent = new Intent ("com.selbevio.android.api.services.ISelbevioService");
			intent.PutExtra (POLL_COLLECTION_EXTRA, true);
			// The action matches SelbevioMasterService's intent filter, so each firing starts that
			// service, whose OnStartCommand hands the intent to every plugin's HandleCommand.
			repeating_pending_intent = PendingIntent.GetService (masterService, -1, intent, PendingIntentFlags.UpdateCurrent);
			
			// time between 1 and 2 days in milliseconds
			int interval = random.Next (24 * DateTimeUtils.MILLIS_PER_HOUR, 48 * DateTimeUtils.MILLIS_PER_HOUR);
			
			// time between NOW and 15 min after NOW in milliseconds
			long initialDelay = Java.Lang.JavaSystem.CurrentTimeMillis () + random.Next (0,  15 * DateTimeUtils.MILLIS_PER_MINUTE);
			
			// Rtc alarms follow wall-clock time and do not wake a sleeping device; the first
			// firing lands within 15 minutes, then it repeats every 24 to just under 48 hours.
			alarm.SetRepeating (AlarmType.Rtc, initialDelay, interval, repeating_pending_intent);
		}
		
		public void OnDestroy ()
		{
			AlarmManager alarm = (AlarmManager)context.GetSystemService (Context.AlarmService);
			alarm.Cancel (repeating_pending_intent);
			repeating_pending_intent.Cancel ();
			
			context = null;
			repeating_pending_intent = null;
		}

		public void HandleCommand (Intent intent, int startId)
		{
			// Intents without the flag, such as those for other plugins, are ignored, as is any
			// firing while nobody is signed in.
			if (intent != null && intent.HasExtra (POLL_COLLECTION_EXTRA) && Session.CurrentUser != null) {
				Log.Info (TAG, "Refreshing Collection if needed.");
				Session.CurrentUser.Collection.RefreshIfNeeded (true);
			}
		}
		
		public void OnForegroundStateChanged (bool isForeground)
		{
		}
		
		public void OnSessionStatusChanged (object sender, Syroza.Selbevio.Net.Secret.SessionStatusArgs eventArgs)
		{
		}
		
	}
}
