// Stand-in of the Android platform: android.net.ConnectivityManager's network types.
namespace Android.Net {

	public enum ConnectivityType {
		Mobile = 0,
		Wifi = 1,
		Ethernet = 9
	}
}
