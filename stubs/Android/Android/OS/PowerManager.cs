// Stand-in of the Android platform: android.os.PowerManager, the "power" service. The host never
// sleeps, so a wake lock only keeps its count.
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/PowerManager", DoNotGenerateAcw=true)]
	public sealed class PowerManager : Java.Lang.Object {

		internal PowerManager ()
		{
		}

		public WakeLock NewWakeLock (WakeLockFlags levelAndFlags, string tag)
		{
			return new WakeLock ();
		}

		[Register ("android/os/PowerManager$WakeLock", DoNotGenerateAcw=true)]
		public sealed class WakeLock : Java.Lang.Object {

			int count;
			bool ref_counted = true;

			internal WakeLock ()
			{
			}

			public bool IsHeld {
				get { lock (this) return count > 0; }
			}

			public void SetReferenceCounted (bool value)
			{
				lock (this)
					ref_counted = value;
			}

			public void Acquire ()
			{
				lock (this)
					count = ref_counted ? count + 1 : 1;
			}

			// As on a device, releasing a counted lock that is not held throws.
			public void Release ()
			{
				lock (this) {
					if (ref_counted && count == 0)
						throw new Java.Lang.RuntimeException ("WakeLock under-locked");
					count = ref_counted ? count - 1 : 0;
				}
			}
		}
	}
}
