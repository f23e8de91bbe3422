// Stand-in of the Android platform: android.os.Binder, the local end of a call channel. A transaction
// on a binder of this process is a direct call of OnTransact; another process's binder is reached
// through a Messenger on it (see ProcessChannel).
using System;
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/Binder", DoNotGenerateAcw=true)]
	public class Binder : Java.Lang.Object, IBinder {

		public const int InterfaceTransaction = ('_' << 24) | ('N' << 16) | ('T' << 8) | 'F';

		IInterface owner;
		string descriptor;

		public Binder ()
		{
		}

		protected Binder (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual void AttachInterface (IInterface owner, string descriptor)
		{
			this.owner = owner;
			this.descriptor = descriptor;
		}

		public virtual IInterface QueryLocalInterface (string descriptor)
		{
			return descriptor != null && descriptor == this.descriptor ? owner : null;
		}

		public bool Transact (int code, Parcel data, Parcel reply, TransactionFlags flags)
		{
			if (data != null)
				data.SetDataPosition (0);
			bool r = OnTransact (code, data, reply, (int) flags);
			if (reply != null)
				reply.SetDataPosition (0);
			return r;
		}

		protected virtual bool OnTransact (int code, Parcel data, Parcel reply, int flags)
		{
			if (code != InterfaceTransaction)
				return false;
			reply.WriteString (descriptor);
			return true;
		}
	}
}
