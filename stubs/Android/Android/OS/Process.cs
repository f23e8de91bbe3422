// Stand-in of the Android platform: android.os.Process. A background priority lowers the calling
// managed thread's priority. The app has one process here, the host process; killing it ends it at once.
namespace Android.OS {

	public class Process : Java.Lang.Object {

		public static int MyPid ()
		{
			return System.Environment.ProcessId;
		}

		// An app may only kill its own processes, and it has no other.
		public static void KillProcess (int pid)
		{
			if (pid == MyPid ())
				System.Diagnostics.Process.GetCurrentProcess ().Kill ();
		}

		public static void SetThreadPriority (ThreadPriority priority)
		{
			System.Threading.Thread.CurrentThread.Priority = priority >= ThreadPriority.Background
				? System.Threading.ThreadPriority.BelowNormal
				: System.Threading.ThreadPriority.Normal;
		}
	}
}
