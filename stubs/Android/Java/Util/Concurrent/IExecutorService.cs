// Stand-in of the Android platform: java.util.concurrent.ExecutorService.
using Android.Runtime;

namespace Java.Util.Concurrent {

	public interface IExecutorService : IJavaObject {
		IFuture Submit (Java.Lang.IRunnable task);
	}
}
