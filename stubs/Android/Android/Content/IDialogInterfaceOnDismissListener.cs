// Stand-in of the Android platform: android.content.DialogInterface.OnDismissListener.
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/DialogInterface$OnDismissListener", "", "Android.Content.IDialogInterfaceOnDismissListenerInvoker")]
	public interface IDialogInterfaceOnDismissListener : IJavaObject {

		void OnDismiss (IDialogInterface dialog);
	}
}
