// Stand-in of the Android platform: android.telephony.PhoneStateListener, told of the phone's state.
using System;
using Android.Runtime;

namespace Android.Telephony {

	[Register ("android/telephony/PhoneStateListener", DoNotGenerateAcw=true)]
	public class PhoneStateListener : Java.Lang.Object {

		public PhoneStateListener ()
		{
		}

		protected PhoneStateListener (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual void OnCallStateChanged (CallState state, string incomingNumber)
		{
		}
	}
}
