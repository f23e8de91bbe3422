// Stand-in of the Android platform: android.content.ClipboardManager, the "clipboard" service. The
// text set is kept for the life of the process.
namespace Android.Content {

	public class ClipboardManager : Java.Lang.Object {

		public virtual string Text { get; set; }
	}
}
