// Stand-in of Square's OkHttp client (binding namespace OkHttp): Open gives an HttpURLConnection of
// the Android stand-in, which does real HTTP through System.Net.Http. The SSL socket factory is
// kept; TLS itself is System.Net.Http's.
using Java.Net;
using Javax.Net.Ssl;

namespace OkHttp {

	public class OkHttpClient : Java.Lang.Object {

		public OkHttpClient ()
		{
		}

		public SSLSocketFactory SslSocketFactory { get; private set; }

		public OkHttpClient SetSslSocketFactory (SSLSocketFactory sslSocketFactory)
		{
			SslSocketFactory = sslSocketFactory;
			return this;
		}

		public HttpURLConnection Open (URL url)
		{
			return (HttpURLConnection) url.OpenConnection ();
		}
	}
}
