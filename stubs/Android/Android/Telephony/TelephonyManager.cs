// Stand-in of the Android platform: android.telephony.TelephonyManager, the "phone" service. The host
// is a device without a phone until a run puts a SIM in (the device's sim command): then it is a GSM
// phone on the SIM's operator. Calls come only when a run makes them (the device's call command); each
// call-state listener is told of the new state.
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Telephony {

	[Register ("android/telephony/TelephonyManager", DoNotGenerateAcw=true)]
	public class TelephonyManager : Java.Lang.Object {

		static string sim_operator, sim_operator_name;
		static CallState call_state = CallState.Idle;
		static string call_number = "";
		static readonly List<PhoneStateListener> call_listeners = new List<PhoneStateListener> ();

		internal TelephonyManager ()
		{
		}

		// The SIM put in: its operator's MCC and MNC, and the operator's name.
		internal static void InsertSim (string mccMnc, string name)
		{
			sim_operator = mccMnc;
			sim_operator_name = name;
		}

		// The phone's call state changes: each listener hears of it on the main thread.
		internal static void SetCallState (CallState state, string number)
		{
			List<PhoneStateListener> listeners;
			lock (call_listeners) {
				call_state = state;
				call_number = number ?? "";
				listeners = new List<PhoneStateListener> (call_listeners);
			}
			foreach (var listener in listeners)
				new Handler (Looper.MainLooper).Post (() => listener.OnCallStateChanged (state, number ?? ""));
		}

		public virtual PhoneType PhoneType {
			get { return sim_operator == null ? PhoneType.None : PhoneType.Gsm; }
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
			get { return sim_operator ?? ""; }
		}

		public virtual string NetworkOperatorName {
			get { return sim_operator_name ?? ""; }
		}

		public virtual string SimOperator {
			get { return sim_operator ?? ""; }
		}

		public virtual string SimOperatorName {
			get { return sim_operator_name ?? ""; }
		}

		// As on a device, a new call-state listener is told the current state at once; listening to
		// nothing stops it.
		public virtual void Listen (PhoneStateListener listener, PhoneStateListenerFlags events)
		{
			lock (call_listeners) {
				call_listeners.Remove (listener);
				if ((events & PhoneStateListenerFlags.CallState) == 0)
					return;
				call_listeners.Add (listener);
				CallState state = call_state;
				string number = call_number;
				new Handler (Looper.MainLooper).Post (() => listener.OnCallStateChanged (state, number));
			}
		}
	}
}
