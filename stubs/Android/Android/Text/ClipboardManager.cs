// Stand-in of the Android platform: android.text.ClipboardManager, the base of
// android.content.ClipboardManager; it keeps the text put on it.
using Android.Runtime;

namespace Android.Text {

	[Register ("android/text/ClipboardManager", DoNotGenerateAcw=true)]
	public abstract class ClipboardManager : Java.Lang.Object {

		public virtual string Text { get; set; }
	}
}
