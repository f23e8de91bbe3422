// Stand-in of the Android platform: android.app.AlarmManager, the "alarm" service. An alarm is a timer
// of this process that sends its pending intent at the wall-clock time given, then at each interval.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/AlarmManager", DoNotGenerateAcw=true)]
	public class AlarmManager : Java.Lang.Object {

		readonly Dictionary<PendingIntent, Timer> alarms = new Dictionary<PendingIntent, Timer> ();

		internal AlarmManager ()
		{
		}

		public virtual void SetRepeating (AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
			lock (alarms) {
				Cancel (operation);
				alarms [operation] = new Timer (_ => Fire (operation), null, Math.Max (0, triggerAtMillis - now), Math.Max (1, intervalMillis));
			}
		}

		public virtual void Cancel (PendingIntent operation)
		{
			lock (alarms) {
				Timer timer;
				if (alarms.TryGetValue (operation, out timer)) {
					timer.Dispose ();
					alarms.Remove (operation);
				}
			}
		}

		void Fire (PendingIntent operation)
		{
			try {
				operation.Send ();
			} catch (PendingIntent.CanceledException) {
				Cancel (operation);
			}
		}
	}
}
