using System;

using Hyena;

namespace Syroza.Selbevio.Local.Sqlite
{
	//
	// Class to monitor the trimming of the sqlite object database.
	//
	public class DatabaseTrimMonitor : IDatabaseTrimMonitor
	{
		//
		// Log Tag
		//
		private const string TAG = "DatabaseTrimMonitor";

		//
		// Key for recording the last time the database was trimmed
		//
		private const string DATABASE_LAST_TRIM_KEY = "DatabaseLastTrimTimeKey";

		//
		// Time before deferring check for cache trim
		//
		static readonly TimeSpan CHECK_DEFFERAL_TIME = TimeSpan.FromSeconds (5);

		//
		// Set the varying trim intervals.
		//
		static readonly TimeSpan BASE_TRIM_INTERVAL = TimeSpan.FromDays (4);

		//
		// Set the varying trim intervals.
		//
		static readonly TimeSpan CRITICAL_TRIM_INTERVAL = TimeSpan.FromDays (8);

		//
		// Set the varying trim intervals.
		//
		static readonly TimeSpan COMPLETE_TRIM_INTERVAL = TimeSpan.FromDays (12);

		//
		// Available intervals.
		// 
		static readonly TimeSpan[] TRIM_INTERVALS = new TimeSpan[] {
			BASE_TRIM_INTERVAL, CRITICAL_TRIM_INTERVAL, COMPLETE_TRIM_INTERVAL
		};

		public DatabaseTrimMonitor ()
		{	
			// The first check runs 5 seconds after construction and off the main thread, keeping
			// trimming out of startup.
			Future.ScheduleOnce (
				CHECK_DEFFERAL_TIME,
				() => TryTrimCache (),
				ThreadAssist.InvokeOffMainThread);
		}

		//
		// Calculate what the trim amount should be when the application
		// starts. So, we make sure that we try to trim the cache at
		// least one "type" of trim every X hours.
		//
		private static ObjectDatabaseTrimLevel CalculateTrimLevel (System.TimeSpan lastTrimmed)
		{
			var smallest_interval = System.TimeSpan.Zero;

			// Find the smallest trim interval compared to the time since last trim.
			foreach (var interval in TRIM_INTERVALS) {
				System.TimeSpan smallest = (lastTrimmed - smallest_interval), 
					current_candidate = (lastTrimmed - interval);

				smallest_interval = current_candidate >= System.TimeSpan.Zero && current_candidate < smallest ?
					interval : smallest_interval;
			}

			// Return the correct trim interval.
			if (smallest_interval == CRITICAL_TRIM_INTERVAL) {
				return ObjectDatabaseTrimLevel.Critical;
			} else if (smallest_interval == COMPLETE_TRIM_INTERVAL) {
				return ObjectDatabaseTrimLevel.Complete;
			} else {
				return ObjectDatabaseTrimLevel.Moderate;
			}
		}

		public void TryTrimCache ()
		{
			// When a separate background process exists, only that process trims, which keeps two
			// processes from trimming the same database.
			if (Session.HasBackgroundProcess && !Session.IsInBackgroundProcess) {
				return;
			}

			// With no stored time, now is stored, so the first trim comes one interval later.
			if (Services.Settings.Get (DATABASE_LAST_TRIM_KEY, DateTime.MinValue) == DateTime.MinValue) {
				Services.Settings [DATABASE_LAST_TRIM_KEY] = DateTime.Now;
			}
			var last_trimmed = 
				DateTime.Now - Services.Settings.Get (DATABASE_LAST_TRIM_KEY, DateTime.Now);

			// Less than 4 days since the last trim means nothing is done.
			if (last_trimmed < BASE_TRIM_INTERVAL) {
				return;
			}

			// Trimming needs the offline object store to be present and available.
			if (Session.ObjectModels == null || !Session.ObjectModels.Offline.IsOfflineAvailable) {
				return;
			}

			var trim_level = CalculateTrimLevel (last_trimmed);

			Session.ObjectModels.Offline.TrimDatabase (trim_level);
			// The time is recorded only after TrimDatabase returns. If it throws, the next check
			// tries again.
			Services.Settings [DATABASE_LAST_TRIM_KEY] = DateTime.Now;
		}
	}
}
