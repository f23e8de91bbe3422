// Stand-in of the Android platform: android.os.Handler, which posts work to a looper's thread.
using System;
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/Handler", DoNotGenerateAcw=true)]
	public class Handler : Java.Lang.Object {

		readonly Looper looper;

		public Handler ()
		{
			looper = Looper.MyLooper ();
			if (looper == null)
				throw new Java.Lang.RuntimeException ("Can't create handler inside thread that has not called Looper.prepare()");
		}

		public Handler (Looper looper)
		{
			this.looper = looper;
		}

		public Looper Looper {
			get { return looper; }
		}

		public bool Post (Action action)
		{
			return PostDelayed (action, 0);
		}

		public bool Post (Java.Lang.IRunnable r)
		{
			return PostDelayed (r, 0);
		}

		public bool PostDelayed (Action action, long delayMillis)
		{
			return looper.Enqueue (this, action, null, SystemClock.UptimeMillis () + Math.Max (0, delayMillis));
		}

		public bool PostDelayed (Java.Lang.IRunnable r, long delayMillis)
		{
			return looper.Enqueue (this, r.Run, null, SystemClock.UptimeMillis () + Math.Max (0, delayMillis));
		}

		public virtual void HandleMessage (Message msg)
		{
		}

		public bool SendMessage (Message msg)
		{
			return looper.Enqueue (this, () => HandleMessage (msg), null, SystemClock.UptimeMillis ());
		}

		public void RemoveCallbacks (Action action)
		{
			looper.Remove (this, action);
		}

		// A null token removes every callback and message of this handler.
		public void RemoveCallbacksAndMessages (Java.Lang.Object token)
		{
			// Entries here never carry a token, so any token but null removes nothing, unlike
			// Android, which removes the callbacks and messages whose obj is that token.
			looper.Remove (this, token);
		}
	}
}
