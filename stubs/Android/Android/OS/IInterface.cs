// Stand-in of the Android platform: android.os.IInterface, an interface a binder carries.
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/IInterface", "", "Android.OS.IInterfaceInvoker")]
	public interface IInterface : IJavaObject {

		IBinder AsBinder ();
	}
}
