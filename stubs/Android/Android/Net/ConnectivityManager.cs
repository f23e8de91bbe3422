// Stand-in of the Android platform: android.net.ConnectivityManager, the "connectivity" service. The
// active network is the one a run set (the device's network command: Wi-Fi, mobile or none; kept in
// $ANDROID_DATA/system/network, so that every process of the app is on it), else the host's first
// working interface: a wireless one is Wi-Fi (while Wi-Fi is enabled), a wired one Ethernet.
using System.IO;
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

		static string NetworkFile {
			get { return Path.Combine (Android.Content.Context.DataRoot, "system", "network"); }
		}

		// The network the device is on from now: a type, or none (null).
		internal static void SetNetwork (ConnectivityType? type)
		{
			Directory.CreateDirectory (Path.GetDirectoryName (NetworkFile));
			File.WriteAllText (NetworkFile, type == null ? "none" : ((int) type.Value).ToString ());
		}

		public virtual NetworkInfo ActiveNetworkInfo {
			get {
				string network = File.Exists (NetworkFile) ? File.ReadAllText (NetworkFile).Trim () : null;
				if (network != null)
					return network == "none" ? null : new NetworkInfo ((ConnectivityType) int.Parse (network));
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
