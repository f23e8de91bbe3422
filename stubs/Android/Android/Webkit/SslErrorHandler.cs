// Stand-in of the Android platform: android.webkit.SslErrorHandler, the answer to a certificate
// error: proceed or cancel the load.
using Android.Runtime;

namespace Android.Webkit {

	[Register ("android/webkit/SslErrorHandler", DoNotGenerateAcw=true)]
	public class SslErrorHandler : Java.Lang.Object {

		internal SslErrorHandler ()
		{
		}

		internal bool Cancelled { get; private set; }

		public virtual void Cancel ()
		{
			Cancelled = true;
		}
	}
}
