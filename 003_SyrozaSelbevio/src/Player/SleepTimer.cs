/*
 * Counts down a chosen duration and pauses the player backend when it elapses. Set records the
 * start time and schedules OnTick after one second with Future.Schedule. Each tick either expires
 * the timer, which pauses playback, clears the timer and raises Changed, or just raises Changed so
 * listeners can refresh the remaining time.
 */
using System;
using Hyena;

namespace Syroza.Selbevio.Player
{
	public class SleepTimer
	{
		const string TAG = "SleepTimer";
		private ICancelable timer;

		public SleepTimer ()
		{
		}

		public TimeSpan Timeout { get; private set; }

		public TimeSpan TimeRemaining
		{
			// This goes negative after expiry; while disabled it is computed from the default
			// start date.
			get { return EndDate - DateTime.UtcNow; }
		}

		public DateTime EndDate
		{
			get { return StartDate + Timeout; }
		}

		public DateTime StartDate { get; private set; }

		public bool Enabled { get; private set; }

		public event EventHandler Changed;

		public void Cancel ()
		{
			Log.Info (TAG, "Canceling timer");
			Clear ();
			RaiseChanged ();
		}

		private void Clear ()
		{
			if (timer != null) {
				timer.Cancel ();
				timer = null;
			}
			Timeout = TimeSpan.Zero;
			StartDate = default(DateTime);
			Enabled = false;
		}

		void OnExpired ()
		{
			Log.Info (TAG, "SleepTimer expired");
			ImplementationContainer<SelbevioPlayerBackend>.Implementation.Pause ();
			Clear ();
			RaiseChanged ();
		}

		TimeSpan? OnTick (object timer)
		{
			if (DateTime.UtcNow > EndDate)
			{
				OnExpired ();
			}
			else
			{
				RaiseChanged ();
			}
			// The one-second span goes back to the scheduler on every tick, including the expiring
			// one.
			return TimeSpan.FromSeconds (1);
		}

		void RaiseChanged ()
		{
			var changed = Changed;
			if (changed != null)
			{
				changed (this, EventArgs.Empty);
			}
		}

		public void Set (TimeSpan time)
		{
			Log.Info (TAG, "SleepTimer set to {0}", time);
			// Clearing first cancels any earlier schedule, so setting again restarts the
			// countdown.
			Clear ();
			Timeout = time;
			StartDate = DateTime.UtcNow;
			Enabled = true;
			timer = Future.Schedule (TimeSpan.FromSeconds(1), OnTick);
			RaiseChanged ();
		}
	}
}
