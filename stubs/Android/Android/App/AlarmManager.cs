// Stand-in of the Android platform: android.app.AlarmManager, the "alarm" service. An alarm is a timer
// of this process that sends its pending intent at the wall-clock time given (the device's clock, which
// a run may move ahead), then at each interval; an alarm the moved clock has passed goes off at once.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/AlarmManager", DoNotGenerateAcw=true)]
	public class AlarmManager : Java.Lang.Object {

		class Alarm {
			public long Next, Interval;
			public Timer Timer;
		}

		static readonly Dictionary<PendingIntent, Alarm> alarms = new Dictionary<PendingIntent, Alarm> ();

		internal AlarmManager ()
		{
		}

		public virtual void SetRepeating (AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
		{
			lock (alarms) {
				Remove (operation);
				var alarm = new Alarm { Next = triggerAtMillis, Interval = Math.Max (1, intervalMillis) };
				alarms [operation] = alarm;
				Schedule (operation, alarm);
			}
		}

		static void Schedule (PendingIntent operation, Alarm alarm)
		{
			if (alarm.Timer != null)
				alarm.Timer.Dispose ();
			alarm.Timer = new Timer (_ => Fire (operation), null, Math.Max (0, alarm.Next - Java.Lang.JavaSystem.CurrentTimeMillis ()), Timeout.Infinite);
		}

		// The device's clock was moved: each alarm is set again from the new time.
		internal static void ClockMoved ()
		{
			lock (alarms)
				foreach (var alarm in alarms)
					Schedule (alarm.Key, alarm.Value);
		}

		public virtual void Cancel (PendingIntent operation)
		{
			Remove (operation);
		}

		static void Remove (PendingIntent operation)
		{
			lock (alarms) {
				Alarm alarm;
				if (alarms.TryGetValue (operation, out alarm)) {
					alarm.Timer.Dispose ();
					alarms.Remove (operation);
				}
			}
		}

		static void Fire (PendingIntent operation)
		{
			lock (alarms) {
				Alarm alarm;
				if (!alarms.TryGetValue (operation, out alarm))
					return;
				alarm.Next = Java.Lang.JavaSystem.CurrentTimeMillis () + alarm.Interval;
				Schedule (operation, alarm);
			}
			try {
				operation.Send ();
			} catch (PendingIntent.CanceledException) {
				Remove (operation);
			}
		}
	}
}
