// Stand-in of the Android platform: the WifiManager.WIFI_MODE_* lock modes (real values).
namespace Android.Net {

	public enum WifiMode {
		Full = 1,
		FullHighPerf = 3
	}
}
