// Stand-in of the Android platform: android.net.http.SslError, a certificate error.
using Android.Runtime;

namespace Android.Net.Http {

	[Register ("android/net/http/SslError", DoNotGenerateAcw=true)]
	public class SslError : Java.Lang.Object {
	}
}
