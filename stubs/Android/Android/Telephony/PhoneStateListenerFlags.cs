// Stand-in of the Android platform: the PhoneStateListener.LISTEN_* flags (real values).
using System;

namespace Android.Telephony {

	[Flags]
	public enum PhoneStateListenerFlags {
		CallState = 32
	}
}
