// Stand-in of the Android platform: javax.net.ssl.SSLContext. The host's TLS (System.Net.Http)
// serves every protocol name; Init with nulls takes the defaults, as on a device.
namespace Javax.Net.Ssl {

	public class SSLContext : Java.Lang.Object {

		readonly string protocol;
		SSLSocketFactory factory;

		SSLContext (string protocol)
		{
			this.protocol = protocol;
		}

		public static SSLContext GetInstance (string protocol)
		{
			return new SSLContext (protocol);
		}

		public void Init (IKeyManager[] km, ITrustManager[] tm, Java.Security.SecureRandom random)
		{
			factory = new SSLSocketFactory (protocol);
		}

		public SSLSocketFactory SocketFactory {
			get {
				if (factory == null)
					throw new Java.Lang.Exception ("SSLContext is not initialized");
				return factory;
			}
		}
	}
}
