// Stand-in of the Android platform: android.net.ConnectivityManager, the "connectivity" service. The
// active network is the host's first working interface: a wireless one is Wi-Fi (while Wi-Fi is
// enabled), a wired one Ethernet.
using System.Net.NetworkInformation;
using Android.Net.Wifi;
using Android.Runtime;

namespace Android.Net {

	[Register ("android/net/ConnectivityManager", DoNotGenerateAcw=true)]
	public class ConnectivityManager : Java.Lang.Object {

		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

		internal ConnectivityManager ()
		{
		}

		public virtual NetworkInfo ActiveNetworkInfo {
			get {
				foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces ()) {
					if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
						continue;
					if (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) {
						if (WifiManager.Enabled)
							return new NetworkInfo (ConnectivityType.Wifi);
						continue;
					}
					return new NetworkInfo (ConnectivityType.Ethernet);
				}
				return null;
			}
		}
	}
}
