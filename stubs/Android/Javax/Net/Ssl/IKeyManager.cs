// Stand-in of the Android platform: javax.net.ssl.KeyManager (only passed as null).
using Android.Runtime;

namespace Javax.Net.Ssl {

	public interface IKeyManager : IJavaObject {
	}
}
