// Stand-in of the Android platform: android.telephony.TelephonyManager, the "phone" service. The host
// is a device without a phone until a run puts a SIM in (the device's sim command): then it is a GSM
// phone on the SIM's operator. Calls come only when a run makes them (the device's call command); each
// call-state listener is told of the new state, and the phone takes the audio focus during the call.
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

		const string ActionPhoneStateChanged = "android.intent.action.PHONE_STATE";
		static PhoneStateReceiver phone_state_receiver;

		class PhoneStateReceiver : Android.Content.BroadcastReceiver {
			public override void OnReceive (Android.Content.Context context, Android.Content.Intent intent)
			{
				switch (intent.GetStringExtra ("state")) {
				case "RINGING":
					SetCallState (CallState.Ringing, intent.GetStringExtra ("incoming_number"));
					break;
				case "OFFHOOK":
					SetCallState (CallState.Offhook, "");
					break;
				case "IDLE":
					SetCallState (CallState.Idle, "");
					break;
				}
			}
		}

		// This process hears the calls the device makes (its PHONE_STATE broadcasts): for its
		// call-state listeners, and for the audio focus the phone takes.
		internal static void FollowDeviceCalls ()
		{
			lock (call_listeners) {
				if (phone_state_receiver != null || Android.App.Application.Context == null)
					return;
				phone_state_receiver = new PhoneStateReceiver ();
				Android.App.Application.Context.RegisterReceiver (phone_state_receiver, new Android.Content.IntentFilter (ActionPhoneStateChanged));
			}
		}

		internal TelephonyManager ()
		{
		}

		// The SIM put in: its operator's MCC and MNC, and the operator's name.
		internal static void InsertSim (string mccMnc, string name)
		{
			sim_operator = mccMnc;
			sim_operator_name = name;
		}

		// The phone's call state changes: each listener hears of it on the main thread. The device
		// sets it in the app's main process and broadcasts PHONE_STATE, by which the other
		// processes hear it too (a state already known is not told again).
		internal static void SetCallState (CallState state, string number)
		{
			List<PhoneStateListener> listeners;
			lock (call_listeners) {
				if (state == call_state)
					return;
				// The phone takes the audio focus while a call rings or goes on, and gives it back after.
				if (call_state == CallState.Idle || state == CallState.Idle)
					Android.Media.AudioManager.ChangeFocus (state == CallState.Idle ? Android.Media.AudioFocus.Gain : Android.Media.AudioFocus.LossTransient);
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
				FollowDeviceCalls ();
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
