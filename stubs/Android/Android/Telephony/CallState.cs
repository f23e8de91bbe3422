// Stand-in of the Android platform: the TelephonyManager.CALL_STATE_* values (real values).
namespace Android.Telephony {

	public enum CallState {
		Idle = 0,
		Ringing = 1,
		Offhook = 2
	}
}
