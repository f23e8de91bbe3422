// Stand-in of the Android platform: java.lang.System, answered from the host; the device's clock may be
// set ahead of the host's.
using System;
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/System", DoNotGenerateAcw=true)]
	public sealed class JavaSystem : Object {

		JavaSystem ()
		{
		}

		// How far a run moved the device's clock forward (the device's clock command).
		internal static long ClockOffset;

		public static long CurrentTimeMillis ()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds () + ClockOffset;
		}

		// The system properties known here; any other key gives null, as an unset one does.
		public static string GetProperty (string key)
		{
			return key == "os.version" ? Environment.OSVersion.Version.ToString () : null;
		}
	}
}
