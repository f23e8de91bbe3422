// Stand-in of an Android device: the conditions a phone's owner meets, set by a run. network puts the
// device on Wi-Fi, a mobile network or none and sends CONNECTIVITY_ACTION; sim puts in a SIM of an operator
// (MCC and MNC, and a name); call makes the phone ring, be answered or hang up (the call-state listeners
// and the PHONE_STATE broadcast); unplug pulls the headset out (AUDIO_BECOMING_NOISY); clock moves the
// device's wall clock ahead (DeviceClock: what DateTime.Now, Java.Lang.JavaSystem.CurrentTimeMillis and
// alarms read, in each of the app's processes) and sends TIME_SET; low-memory has the system call
// OnLowMemory in each of the app's processes, as when memory runs short.
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.Telephony;

namespace Device {

	static partial class Controls {

		static void AddConditions ()
		{
			Add ("network", a => OnMain (() => Network (a.Trim ())));
			Add ("sim", a => OnMain (() => Sim (Words (a))));
			Add ("call", a => OnMain (() => Call (Words (a))));
			Add ("unplug", a => OnMain (() => {
				App.SendBroadcast (new Intent (AudioManager.ActionAudioBecomingNoisy));
				return "";
			}));
			Add ("clock", a => OnMain (() => Clock (a.Trim ())));
			Add ("low-memory", a => OnMain (() => {
				Android.OS.ProcessChannel.LowMemory ();
				return "";
			}));
		}

		static string Network (string kind)
		{
			ConnectivityType? type;
			switch (kind) {
			case "wifi":
				type = ConnectivityType.Wifi;
				break;
			case "cellular":
				type = ConnectivityType.Mobile;
				break;
			case "none":
				type = null;
				break;
			default:
				throw new Failure ("usage: network wifi|cellular|none");
			}
			ConnectivityManager.SetNetwork (type);
			var change = new Intent (ConnectivityManager.ConnectivityAction);
			if (type == null)
				change.PutExtra ("noConnectivity", true);
			else
				change.PutExtra ("networkType", (int) type.Value);
			App.SendBroadcast (change);
			return "";
		}

		static string Sim (System.Collections.Generic.List<string> words)
		{
			if (words.Count == 0 || words [0].Length < 5)
				throw new Failure ("usage: sim MCCMNC [NAME]");
			TelephonyManager.InsertSim (words [0], words.Count > 1 ? string.Join (" ", words.GetRange (1, words.Count - 1)) : "");
			return "";
		}

		static string Call (System.Collections.Generic.List<string> words)
		{
			CallState state;
			string extra;
			switch (words.Count == 0 ? "" : words [0]) {
			case "ringing":
				state = CallState.Ringing;
				extra = "RINGING";
				break;
			case "offhook":
				state = CallState.Offhook;
				extra = "OFFHOOK";
				break;
			case "idle":
				state = CallState.Idle;
				extra = "IDLE";
				break;
			default:
				throw new Failure ("usage: call ringing|offhook|idle [NUMBER]");
			}
			string number = words.Count > 1 ? words [1] : "";
			TelephonyManager.SetCallState (state, number);
			var change = new Intent ("android.intent.action.PHONE_STATE");
			change.PutExtra ("state", extra);
			if (state == CallState.Ringing)
				change.PutExtra ("incoming_number", number);
			App.SendBroadcast (change);
			return "";
		}

		static string Clock (string ahead)
		{
			double days;
			if (!ahead.StartsWith ("+") || !double.TryParse (ahead.Substring (1), NumberStyles.Float, CultureInfo.InvariantCulture, out days) || days < 0)
				throw new Failure ("usage: clock +DAYS");
			if (!DeviceClock.MoveAhead ((long) (days * 24 * 3600 * 1000)))
				Java.Lang.JavaSystem.ClockOffset += (long) (days * 24 * 3600 * 1000);
			AlarmManager.ClockMoved ();
			App.SendBroadcast (new Intent ("android.intent.action.TIME_SET"));
			return DateTimeOffset.FromUnixTimeMilliseconds (Java.Lang.JavaSystem.CurrentTimeMillis ()).ToString ("yyyy-MM-dd HH:mm 'UTC'", CultureInfo.InvariantCulture);
		}
	}
}
