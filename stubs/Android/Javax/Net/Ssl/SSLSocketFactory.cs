// Stand-in of the Android platform: javax.net.ssl.SSLSocketFactory, named by the protocol of the
// context that made it. Connections get their TLS from System.Net.Http.
namespace Javax.Net.Ssl {

	public class SSLSocketFactory : Java.Lang.Object {

		internal SSLSocketFactory (string protocol)
		{
			Protocol = protocol;
		}

		internal string Protocol { get; private set; }
	}
}
