// Stand-in of the Android platform: android.telephony.TelephonyManager, the "phone" service. The host
// is a device without a phone: no SIM, no operator, no identity, and no call ever rings.
using Android.OS;
using Android.Runtime;

namespace Android.Telephony {

	[Register ("android/telephony/TelephonyManager", DoNotGenerateAcw=true)]
	public class TelephonyManager : Java.Lang.Object {

		internal TelephonyManager ()
		{
		}

		public virtual PhoneType PhoneType {
			get { return PhoneType.None; }
		}

		public virtual string DeviceId {
			get { return null; }
		}

		public virtual string Line1Number {
			get { return null; }
		}

		public virtual string SubscriberId {
			get { return null; }
		}

		public virtual string NetworkOperator {
			get { return ""; }
		}

		public virtual string NetworkOperatorName {
			get { return ""; }
		}

		public virtual string SimOperator {
			get { return ""; }
		}

		public virtual string SimOperatorName {
			get { return ""; }
		}

		// As on a device, a new call-state listener is told the current state (idle) at once.
		public virtual void Listen (PhoneStateListener listener, PhoneStateListenerFlags events)
		{
			if ((events & PhoneStateListenerFlags.CallState) != 0)
				new Handler (Looper.MainLooper).Post (() => listener.OnCallStateChanged (CallState.Idle, ""));
		}
	}
}
