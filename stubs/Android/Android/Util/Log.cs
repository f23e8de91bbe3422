// Stand-in of the Android platform: android.util.Log. The log is the process's standard error, one
// "P/tag: message" line per entry as logcat prints them; the last entries are kept for logcat.
using System;
using Android.Runtime;

namespace Android.Util {

	[Register ("android/util/Log", DoNotGenerateAcw=true)]
	public sealed class Log : Java.Lang.Object {

		static readonly object sync = new object ();
		static readonly System.Collections.Generic.Queue<string> kept = new System.Collections.Generic.Queue<string> ();

		public static int WriteLine (LogPriority priority, string tag, string msg)
		{
			string line = string.Format ("{0}/{1}: {2}", "??VDIWEA" [(int) priority], tag, msg);
			lock (sync) {
				Console.Error.WriteLine (line);
				kept.Enqueue (line);
				if (kept.Count > 4096)
					kept.Dequeue ();
			}
			return line.Length;
		}

		// The process's last entries, as logcat -t COUNT prints them.
		internal static string Last (int count)
		{
			lock (sync) {
				var lines = kept.ToArray ();
				int first = Math.Max (0, lines.Length - count);
				return string.Join ("\n", lines, first, lines.Length - first) + "\n";
			}
		}

		public static int Debug (string tag, Java.Lang.Throwable tr, string msg)
		{
			return WriteLine (LogPriority.Debug, tag, msg + "\n" + tr);
		}

		public static int Info (string tag, string msg)
		{
			return WriteLine (LogPriority.Info, tag, msg);
		}

		public static int Error (string tag, string msg)
		{
			return WriteLine (LogPriority.Error, tag, msg);
		}

		public static int Warn (string tag, string format, params object[] args)
		{
			return WriteLine (LogPriority.Warn, tag, string.Format (format, args));
		}
	}
}
