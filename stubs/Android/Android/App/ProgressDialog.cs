// Stand-in of the Android platform: android.app.ProgressDialog, a dialog with a message and a progress
// indicator (the indicator is drawn by the device).
using Android.Content;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/ProgressDialog", DoNotGenerateAcw=true)]
	public class ProgressDialog : AlertDialog {

		public ProgressDialog (Context context)
			: base (context)
		{
		}

		public virtual void SetProgressStyle (ProgressDialogStyle style)
		{
		}
	}
}
