// Stand-in of the Android platform: java.lang.System, answered from the host.
using System;
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/System", DoNotGenerateAcw=true)]
	public sealed class JavaSystem : Object {

		JavaSystem ()
		{
		}

		public static long CurrentTimeMillis ()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
		}

		// The system properties known here; any other key gives null, as an unset one does.
		public static string GetProperty (string key)
		{
			return key == "os.version" ? Environment.OSVersion.Version.ToString () : null;
		}
	}
}
