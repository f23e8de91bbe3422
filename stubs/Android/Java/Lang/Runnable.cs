// Stand-in of the Android platform: the Runnable that wraps a managed Action.
using System;

namespace Java.Lang {

	public sealed class Runnable : Object, IRunnable {

		readonly Action handler;

		public Runnable (Action handler)
		{
			this.handler = handler;
		}

		public void Run ()
		{
			handler ();
		}
	}
}
