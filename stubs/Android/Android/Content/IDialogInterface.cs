// Stand-in of the Android platform: android.content.DialogInterface and its listeners.
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/DialogInterface", "", "Android.Content.IDialogInterfaceInvoker")]
	public interface IDialogInterface : IJavaObject {

		void Cancel ();
		void Dismiss ();
	}
}
