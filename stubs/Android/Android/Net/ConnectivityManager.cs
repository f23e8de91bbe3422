// Stand-in of the Android platform: android.net.ConnectivityManager, the "connectivity" service. The
// active network is the one a run set (the device's network command: Wi-Fi, mobile or none), else the
// host's first working interface: a wireless one is Wi-Fi (while Wi-Fi is enabled), a wired one Ethernet.
// The network a run set holds in each of the app's processes.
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

		// The network the device is on from now: a type, or none (null). It is the device's, so
		// each of the app's processes has it: one started later finds it in its environment.
		internal static void SetNetwork (ConnectivityType? type)
		{
			network = type;
			network_set = true;
			System.Environment.SetEnvironmentVariable (NetworkVariable, type == null ? "none" : ((int) type.Value).ToString ());
		}

		const string NetworkVariable = "ANDROID_DEVICE_NETWORK";

		static ConnectivityManager ()
		{
			var set = System.Environment.GetEnvironmentVariable (NetworkVariable);
			if (set != null)
				SetNetwork (set == "none" ? (ConnectivityType?) null : (ConnectivityType) int.Parse (set));
		}

		// A running process hears a change of the device's network by its CONNECTIVITY_ACTION
		// broadcast (the device's network command), before the app's receivers do.
		internal static void Follow (Android.Content.Intent intent)
		{
			if (intent.Action != ConnectivityAction)
				return;
			if (intent.GetBooleanExtra ("noConnectivity", false))
				SetNetwork (null);
			else if (intent.HasExtra ("networkType"))
				SetNetwork ((ConnectivityType) intent.GetIntExtra ("networkType", 0));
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
