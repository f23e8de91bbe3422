// Stand-in of the Android platform: android.telephony.TelephonyManager, the "phone" service. The host
// is a device without a phone line of its own: no SIM, no operator, no identity. Its call state is what
// the device sets (SetCallState), told to the call-state listeners of the process.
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

		static readonly System.Collections.Generic.List<PhoneStateListener> call_listeners = new System.Collections.Generic.List<PhoneStateListener> ();
		static CallState call_state = CallState.Idle;

		public virtual CallState CallState {
			get { lock (call_listeners) return call_state; }
		}

		// As on a device, a new call-state listener is told the current state at once; listening to
		// no events ends it.
		public virtual void Listen (PhoneStateListener listener, PhoneStateListenerFlags events)
		{
			lock (call_listeners) {
				call_listeners.Remove (listener);
				if ((events & PhoneStateListenerFlags.CallState) == 0)
					return;
				call_listeners.Add (listener);
				var state = call_state;
				new Handler (Looper.MainLooper).Post (() => listener.OnCallStateChanged (state, ""));
			}
		}

		// The device's phone: a call rings, is taken or ends; the listeners hear it on the main thread.
		internal static void SetCallState (CallState state, string incomingNumber)
		{
			lock (call_listeners) {
				call_state = state;
				foreach (var listener in call_listeners.ToArray ())
					new Handler (Looper.MainLooper).Post (() => listener.OnCallStateChanged (state, incomingNumber ?? ""));
			}
		}
	}
}
