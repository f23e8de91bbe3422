// Stand-in of the Android platform: android.os.Process. A background priority lowers the calling
// managed thread's priority. Each of the app's processes is an OS process (see ProcessChannel); the app
// may kill its own processes, each at once.
namespace Android.OS {

	public class Process : Java.Lang.Object {

		public static int MyPid ()
		{
			return System.Environment.ProcessId;
		}

		public static void KillProcess (int pid)
		{
			if (pid == MyPid ())
				System.Diagnostics.Process.GetCurrentProcess ().Kill ();
			else
				ProcessChannel.Kill (pid);
		}

		public static void SetThreadPriority (ThreadPriority priority)
		{
			System.Threading.Thread.CurrentThread.Priority = priority >= ThreadPriority.Background
				? System.Threading.ThreadPriority.BelowNormal
				: System.Threading.ThreadPriority.Normal;
		}
	}
}
