// Stand-in of the Android platform: android.util.Log. The log is the process's standard error, one
// "P/tag: message" line per entry as logcat prints them.
using System;
using Android.Runtime;

namespace Android.Util {

	[Register ("android/util/Log", DoNotGenerateAcw=true)]
	public sealed class Log : Java.Lang.Object {

		static readonly object sync = new object ();

		public static int WriteLine (LogPriority priority, string tag, string msg)
		{
			string line = string.Format ("{0}/{1}: {2}", "??VDIWEA" [(int) priority], tag, msg);
			lock (sync)
				Console.Error.WriteLine (line);
			return line.Length;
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
