// Stand-in of the Android platform: android.os.Process. A background priority lowers the calling
// managed thread's priority.
namespace Android.OS {

	public class Process : Java.Lang.Object {

		public static void SetThreadPriority (ThreadPriority priority)
		{
			System.Threading.Thread.CurrentThread.Priority = priority >= ThreadPriority.Background
				? System.Threading.ThreadPriority.BelowNormal
				: System.Threading.ThreadPriority.Normal;
		}
	}
}
