// Stand-in of the Android platform: the TelephonyManager.PHONE_TYPE_* values (real values).
namespace Android.Telephony {

	public enum PhoneType {
		None = 0,
		Gsm = 1,
		Cdma = 2
	}
}
