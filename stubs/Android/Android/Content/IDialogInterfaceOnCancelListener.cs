// Stand-in of the Android platform: android.content.DialogInterface.OnCancelListener.
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/DialogInterface$OnCancelListener", "", "Android.Content.IDialogInterfaceOnCancelListenerInvoker")]
	public interface IDialogInterfaceOnCancelListener : IJavaObject {

		void OnCancel (IDialogInterface dialog);
	}
}
