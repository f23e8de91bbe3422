// Stand-in of the Android platform: android.app.AlertDialog.
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/AlertDialog", DoNotGenerateAcw=true)]
	public class AlertDialog : Dialog {
	}
}
