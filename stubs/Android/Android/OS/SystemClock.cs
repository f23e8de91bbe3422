// Stand-in of the Android platform: android.os.SystemClock, the time since the host started.
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/SystemClock", DoNotGenerateAcw=true)]
	public sealed class SystemClock : Java.Lang.Object {

		public static long UptimeMillis ()
		{
			return System.Environment.TickCount64;
		}
	}
}
