// Stand-in of the Android platform: android.os.Looper, a thread's queue of work. The main looper is
// the one a thread prepared with PrepareMainLooper; when nothing did, it runs on a thread of its own
// started on first use.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/Looper", DoNotGenerateAcw=true)]
	public sealed class Looper : Java.Lang.Object {

		[ThreadStatic]
		static Looper current;
		static Looper main;
		static readonly object main_sync = new object ();

		readonly List<Entry> queue = new List<Entry> ();
		bool quitting;

		internal class Entry {
			public long When;
			public Handler Handler;
			public Action Callback;
			public Java.Lang.Object Token;
		}

		Looper ()
		{
		}

		public static void Prepare ()
		{
			if (current != null)
				throw new Java.Lang.RuntimeException ("Only one Looper may be created per thread");
			current = new Looper ();
		}

		public static void PrepareMainLooper ()
		{
			Prepare ();
			lock (main_sync) {
				if (main != null)
					throw new Java.Lang.IllegalStateException ("The main Looper has already been prepared.");
				main = current;
			}
		}

		public static Looper MainLooper {
			get {
				lock (main_sync) {
					if (main == null) {
						var ready = new ManualResetEventSlim ();
						var thread = new Thread (() => {
							Prepare ();
							main = current;
							ready.Set ();
							Loop ();
						}) { IsBackground = true, Name = "main" };
						thread.Start ();
						ready.Wait ();
					}
					return main;
				}
			}
		}

		public static Looper MyLooper ()
		{
			return current;
		}

		// Runs the calling thread's queue until Quit.
		public static void Loop ()
		{
			Looper me = current;
			if (me == null)
				throw new Java.Lang.RuntimeException ("No Looper; Looper.prepare() wasn't called on this thread.");
			for (;;) {
				Entry next;
				lock (me.queue) {
					for (;;) {
						if (me.quitting)
							return;
						long now = SystemClock.UptimeMillis ();
						if (me.queue.Count > 0 && me.queue [0].When <= now)
							break;
						Monitor.Wait (me.queue, me.queue.Count > 0 ? (int) Math.Min (me.queue [0].When - now, int.MaxValue) : Timeout.Infinite);
					}
					next = me.queue [0];
					me.queue.RemoveAt (0);
				}
				next.Callback ();
			}
		}

		/// <summary>
		/// Any looper may quit here, the main one included, unlike Android, where quitting the main
		/// looper throws IllegalStateException.
		/// </summary>
		public void Quit ()
		{
			lock (queue) {
				quitting = true;
				queue.Clear ();
				Monitor.PulseAll (queue);
			}
		}

		internal bool Enqueue (Handler handler, Action callback, Java.Lang.Object token, long when)
		{
			lock (queue) {
				if (quitting)
					return false;
				var entry = new Entry { When = when, Handler = handler, Callback = callback, Token = token };
				int i = queue.Count;
				while (i > 0 && queue [i - 1].When > when)
					i--;
				queue.Insert (i, entry);
				Monitor.PulseAll (queue);
				return true;
			}
		}

		internal void Remove (Handler handler, Java.Lang.Object token)
		{
			lock (queue)
				queue.RemoveAll (e => e.Handler == handler && (token == null || e.Token == token));
		}

		internal void Remove (Handler handler, Action callback)
		{
			lock (queue)
				queue.RemoveAll (e => e.Handler == handler && e.Callback == callback);
		}
	}
}
