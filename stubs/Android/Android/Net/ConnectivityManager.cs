// Stand-in of the Android platform: android.net.ConnectivityManager, the "connectivity" service. The
// active network is the one a run set (the device's network command: Wi-Fi, mobile or none), else the
// host's first working interface: a wireless one is Wi-Fi (while Wi-Fi is enabled), a wired one Ethernet.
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

		static bool network_set;
		static ConnectivityType? network;

		// The network the device is on from now: a type, or none (null).
		internal static void SetNetwork (ConnectivityType? type)
		{
			network = type;
			network_set = true;
		}

		public virtual NetworkInfo ActiveNetworkInfo {
			get {
				if (network_set)
					return network == null ? null : new NetworkInfo (network.Value);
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
