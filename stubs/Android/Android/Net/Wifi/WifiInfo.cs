// Stand-in of the Android platform: android.net.wifi.WifiInfo, the state of the Wi-Fi connection.
// The host does not tell its network's name.
using Android.Runtime;

namespace Android.Net.Wifi {

	[Register ("android/net/wifi/WifiInfo", DoNotGenerateAcw=true)]
	public class WifiInfo : Java.Lang.Object {

		readonly bool connected;

		internal WifiInfo (bool connected)
		{
			this.connected = connected;
		}

		public override string ToString ()
		{
			return "SSID: <unknown ssid>, Supplicant state: " + (connected ? "COMPLETED" : "DISCONNECTED");
		}
	}
}
