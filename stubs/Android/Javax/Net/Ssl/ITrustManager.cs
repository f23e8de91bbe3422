// Stand-in of the Android platform: javax.net.ssl.TrustManager (only passed as null).
using Android.Runtime;

namespace Javax.Net.Ssl {

	public interface ITrustManager : IJavaObject {
	}
}
