// Stand-in of the Android platform: android.widget.Toast, a short message shown over the app. Shown, it goes
// to the log, as the screen's stand-in.
using Android.Content;
using Android.Runtime;

namespace Android.Widget {

	[Register ("android/widget/Toast", DoNotGenerateAcw=true)]
	public class Toast : Java.Lang.Object {

		string text;

		public static Toast MakeText (Context context, string text, ToastLength duration)
		{
			return new Toast { text = text };
		}

		public static Toast MakeText (Context context, Java.Lang.ICharSequence text, ToastLength duration)
		{
			return MakeText (context, text == null ? null : text.ToString (), duration);
		}

		public virtual void Show ()
		{
			Android.Util.Log.Info ("Toast", text);
		}
	}
}
