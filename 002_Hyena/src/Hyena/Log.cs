using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

#if IOS
#elif ANDROID
using Android.Util;
#endif

using Util;

namespace Hyena
{
	public delegate void LogHandler (LogEntry entry);

	/// <summary>
	/// Formats each message with string.Format and hands the entry to Handler; with no handler the
	/// entry goes to the console.
	/// </summary>
	public static class Log
	{
		public static LogHandler Handler { get; set; }

		public static void Info (string tag, string format, params object [] args)
		{
			Commit (LogPriority.Info, tag, null, format, args);
		}

		public static void Info (string tag, Exception e, string format, params object [] args)
		{
			Commit (LogPriority.Info, tag, e, format, args);
		}

		public static void Warning (string tag, string format, params object [] args)
		{
			Commit (LogPriority.Warning, tag, null, format, args);
		}

		public static void Warning (string tag, Exception e, string format, params object [] args)
		{
			Commit (LogPriority.Warning, tag, e, format, args);
		}

		public static void Error (string tag, string format, params object [] args)
		{
			Commit (LogPriority.Error, tag, null, format, args);
		}

		public static void Error (string tag, Exception e, string format, params object [] args)
		{
			Commit (LogPriority.Error, tag, e, format, args);
		}

		/// <summary>
		/// "What a terrible failure": logged at the highest priority.
		/// </summary>
		public static void Wtf (string tag, string format, params object [] args)
		{
			Commit (LogPriority.Critical, tag, null, format, args);
		}

		public static void Wtf (string tag, Exception e, string format, params object [] args)
		{
			Commit (LogPriority.Critical, tag, e, format, args);
		}

		public static IDisposable DebugTimer (string tag, string format, params object [] args)
		{
			return new Timer (LogPriority.Debug, tag, Format (format, args));
		}

		public static IDisposable InfoTimer (string tag, string format, params object [] args)
		{
			return new Timer (LogPriority.Info, tag, Format (format, args));
		}

		static string Format (string format, object [] args)
		{
			if (format == null || args == null || args.Length == 0) {
				return format;
			}

			try {
				return String.Format (format, args);
			} catch (FormatException) {
				return format + " " + String.Join (", ", args);
			}
		}

		static void Commit (LogPriority priority, string tag, Exception e, string format, object [] args)
		{
			var entry = new LogEntry (priority, tag, Format (format, args), e, Thread.CurrentThread);
			var handler = Handler;
			if (handler != null) {
				handler (entry);
			} else {
				Console.Error.WriteLine ("{0} [{1}] {2}: {3}", priority, entry.Tag, entry.FormattedThreadName, entry.FormattedMessage);
			}
		}

		/// <summary>
		/// Logs the elapsed time when disposed.
		/// </summary>
		sealed class Timer : IDisposable
		{
			readonly Stopwatch watch = Stopwatch.StartNew ();
			readonly LogPriority priority;
			readonly string tag;
			readonly string message;

			public Timer (LogPriority priority, string tag, string message)
			{
				this.priority = priority;
				this.tag = tag;
				this.message = message;
			}

			public void Dispose ()
			{
				if (!watch.IsRunning) {
					return;
				}
				watch.Stop ();
				Commit (priority, tag, null, "{0}: {1} ms", new object [] { message, watch.ElapsedMilliseconds });
			}
		}
	}
}
