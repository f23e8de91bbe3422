// Stand-in of the Android platform: android.net.wifi.WifiManager, the "wifi" service. Wi-Fi is the
// host's wireless networking; turning it off or on here is kept and changes what ConnectivityManager
// reports, and is broadcast as a connectivity change, as on a device.
using Android.Content;
using Android.Runtime;

namespace Android.Net.Wifi {

	[Register ("android/net/wifi/WifiManager", DoNotGenerateAcw=true)]
	public class WifiManager : Java.Lang.Object {

		static bool enabled = true;

		readonly Context context;

		internal WifiManager (Context context)
		{
			this.context = context;
		}

		internal static bool Enabled {
			get { return enabled; }
		}

		public virtual WifiInfo ConnectionInfo {
			get {
				NetworkInfo active = ((ConnectivityManager) context.GetSystemService (Context.ConnectivityService)).ActiveNetworkInfo;
				return new WifiInfo (active != null && active.Type == ConnectivityType.Wifi);
			}
		}

		public virtual bool SetWifiEnabled (bool enabled)
		{
			if (WifiManager.enabled != enabled) {
				WifiManager.enabled = enabled;
				context.SendBroadcast (new Intent (ConnectivityManager.ConnectivityAction));
			}
			return true;
		}

		public virtual WifiLock CreateWifiLock (WifiMode lockType, string tag)
		{
			return new WifiLock ();
		}

		// Kept counted as on a device; the host's Wi-Fi never sleeps.
		[Register ("android/net/wifi/WifiManager$WifiLock", DoNotGenerateAcw=true)]
		public class WifiLock : Java.Lang.Object {

			int count;
			bool ref_counted = true;

			internal WifiLock ()
			{
			}

			public virtual bool IsHeld {
				get { lock (this) return count > 0; }
			}

			public virtual void SetReferenceCounted (bool refCounted)
			{
				lock (this)
					ref_counted = refCounted;
			}

			public virtual void Acquire ()
			{
				lock (this)
					count = ref_counted ? count + 1 : 1;
			}

			public virtual void Release ()
			{
				lock (this) {
					if (ref_counted && count == 0)
						throw new Java.Lang.RuntimeException ("WifiLock under-locked");
					count = ref_counted ? count - 1 : 0;
				}
			}
		}
	}
}
