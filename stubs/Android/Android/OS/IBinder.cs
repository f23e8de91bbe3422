// Stand-in of the Android platform: android.os.IBinder, the end of a call channel to an object.
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/IBinder", "", "Android.OS.IBinderInvoker")]
	public interface IBinder : IJavaObject {

		IInterface QueryLocalInterface (string descriptor);
		bool Transact (int code, Parcel data, Parcel reply, TransactionFlags flags);
	}
}
