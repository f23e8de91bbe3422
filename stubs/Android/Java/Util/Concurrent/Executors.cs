// Stand-in of the Android platform: java.util.concurrent.Executors. The cached thread pool runs
// each submitted task at once on a thread of its own.
using System.Threading;

namespace Java.Util.Concurrent {

	public class Executors : Java.Lang.Object {

		public static IExecutorService NewCachedThreadPool ()
		{
			return new CachedThreadPool ();
		}

		sealed class CachedThreadPool : Java.Lang.Object, IExecutorService {

			public IFuture Submit (Java.Lang.IRunnable task)
			{
				var future = task as FutureTask ?? new FutureTask (task, null);
				new Thread (future.Run) { IsBackground = true, Name = "pool" }.Start ();
				return future;
			}
		}
	}
}
