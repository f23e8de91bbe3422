// Stand-in of the Android platform: android.net.NetworkInfo, a network the device is on.
using Android.Runtime;

namespace Android.Net {

	[Register ("android/net/NetworkInfo", DoNotGenerateAcw=true)]
	public class NetworkInfo : Java.Lang.Object {

		internal NetworkInfo (ConnectivityType type)
		{
			Type = type;
		}

		public virtual ConnectivityType Type { get; private set; }

		public virtual string TypeName {
			get { return Type.ToString ().ToUpperInvariant (); }
		}

		public virtual bool IsAvailable {
			get { return true; }
		}
	}
}
