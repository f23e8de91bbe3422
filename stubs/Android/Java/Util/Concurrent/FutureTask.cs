// Stand-in of the Android platform: java.util.concurrent.FutureTask, a runnable that runs once and
// then stands for its result.
using Java.Lang;

namespace Java.Util.Concurrent {

	public class FutureTask : Object, IRunnable, IFuture {

		readonly IRunnable runnable;
		readonly Object result;

		public FutureTask (IRunnable runnable, Object result)
		{
			this.runnable = runnable;
			this.result = result;
		}

		public bool IsDone { get; private set; }

		public virtual void Run ()
		{
			try {
				runnable.Run ();
			} finally {
				IsDone = true;
			}
		}
	}
}
