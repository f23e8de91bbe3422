// Stand-in of the Android platform: javax.net.ssl.HttpsURLConnection. TLS itself is done by
// System.Net.Http; the default socket factory is only kept.
using Java.Net;

namespace Javax.Net.Ssl {

	public abstract class HttpsURLConnection : HttpURLConnection {

		static SSLSocketFactory default_factory = new SSLSocketFactory ("Default");

		protected HttpsURLConnection (URL url)
			: base (url)
		{
		}

		public static SSLSocketFactory DefaultSSLSocketFactory {
			get { return default_factory; }
			set { default_factory = value; }
		}
	}
}
