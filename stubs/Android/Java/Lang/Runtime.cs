// Stand-in of the Android platform: java.lang.Runtime, answered from this process and host.
using System;
using System.ComponentModel;
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/Runtime", DoNotGenerateAcw=true)]
	public class Runtime : Object {

		static readonly Runtime current = new Runtime ();

		Runtime ()
		{
		}

		public static Runtime GetRuntime ()
		{
			return current;
		}

		public virtual long TotalMemory ()
		{
			return GC.GetGCMemoryInfo ().HeapSizeBytes;
		}

		public virtual long MaxMemory ()
		{
			return GC.GetGCMemoryInfo ().TotalAvailableMemoryBytes;
		}

		// Runs the program on the host; one that can't be started gives IOException, as in Java. logcat gives
		// this process's own log, its last -t COUNT entries.
		public virtual Process Exec (string [] cmdarray)
		{
			if (cmdarray [0] == "logcat") {
				int t = Array.IndexOf (cmdarray, "-t");
				return new Process (Android.Util.Log.Last (t < 0 ? int.MaxValue : int.Parse (cmdarray [t + 1])));
			}
			try {
				return new Process (cmdarray);
			} catch (Win32Exception e) {
				throw new Java.IO.IOException (e.Message);
			}
		}
	}
}
