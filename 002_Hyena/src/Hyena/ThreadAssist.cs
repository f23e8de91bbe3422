using System;
using System.Diagnostics;
using System.Threading;

namespace Hyena
{
	/// <summary>
	/// Main-thread dispatch. InitializeMainThread records the calling thread as the main thread and
	/// the dispatcher that posts work to it; before that no thread is the main thread and work
	/// meant for it runs inline.
	/// </summary>
	public static class ThreadAssist
	{
		const string TAG = "ThreadAssist";

		static Thread main_thread;
		static Action<Action> main_thread_dispatcher;
		static bool throw_on_assert;

		public static void InitializeMainThread (Action<Action> mainThreadDispatcher, bool throwOnAssert)
		{
			main_thread = Thread.CurrentThread;
			main_thread_dispatcher = mainThreadDispatcher;
			throw_on_assert = throwOnAssert;
		}

		public static bool InMainThread {
			get { return main_thread != null && main_thread == Thread.CurrentThread; }
		}

		public static void AssertInMainThread ()
		{
			if (!InMainThread) {
				AssertFailed ("Not in the main thread");
			}
		}

		public static void AssertNotInMainThread ()
		{
			if (InMainThread) {
				AssertFailed ("In the main thread");
			}
		}

		static void AssertFailed (string message)
		{
			if (throw_on_assert) {
				throw new InvalidOperationException (message);
			}
			Log.Warning (TAG, "{0}:\n{1}", message, new StackTrace (2, true));
		}

		/// <summary>
		/// Runs inline on the main thread, otherwise posts to it.
		/// </summary>
		public static void ProxyToMain (Action handler)
		{
			if (InMainThread) {
				handler ();
			} else {
				ProxyToMainAlways (handler);
			}
		}

		/// <summary>
		/// Always posts, even from the main thread.
		/// </summary>
		public static void ProxyToMainAlways (Action handler)
		{
			var dispatcher = main_thread_dispatcher;
			if (dispatcher != null) {
				dispatcher (handler);
			} else {
				handler ();
			}
		}

		public static void ProxyToMainIf (bool condition, Action handler)
		{
			if (condition) {
				ProxyToMain (handler);
			}
		}

		public static void ProxyToMainIfNotNull<T> (this T handler, Action<T> invoke) where T : class
		{
			if (handler != null) {
				ProxyToMain (() => invoke (handler));
			}
		}

		public static void ProxyToMainAlwaysIfNotNull<T> (T handler, Action<T> invoke) where T : class
		{
			if (handler != null) {
				ProxyToMainAlways (() => invoke (handler));
			}
		}

		public static void SpawnThreadPool (Action handler)
		{
			ThreadPool.QueueUserWorkItem (state => handler ());
		}

		public static void SpawnThreadPool (Action<object> handler, object state = null)
		{
			ThreadPool.QueueUserWorkItem (s => handler (s), state);
		}

		/// <summary>
		/// Moves work off the main thread; elsewhere it runs inline.
		/// </summary>
		public static void InvokeOffMainThread (Action handler)
		{
			if (InMainThread) {
				SpawnThreadPool (handler);
			} else {
				handler ();
			}
		}

		public static void InvokeOffMainThreadIf (bool condition, Action handler)
		{
			if (condition) {
				InvokeOffMainThread (handler);
			}
		}
	}
}
