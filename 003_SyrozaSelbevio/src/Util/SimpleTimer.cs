using System;
using System.Threading;

using Hyena;

namespace Syroza.Selbevio.Util
{
	/// <summary>
	/// Ticks once a second on the main thread between Start and Stop.
	/// </summary>
	public class SimpleTimer
	{
		static readonly TimeSpan Interval = TimeSpan.FromSeconds (1);

		Timer timer;

		public event EventHandler OnTick;

		public void Start ()
		{
			lock (this) {
				if (timer == null) {
					timer = new Timer (state => OnTick.ProxyToMainIfNotNull (handler => handler (this, EventArgs.Empty)), null, Interval, Interval);
				}
			}
		}

		public void Stop ()
		{
			lock (this) {
				if (timer != null) {
					timer.Dispose ();
					timer = null;
				}
			}
		}
	}
}
