// Stand-in of the Android platform: android.widget.Toast, a short message shown over the app. Shown, it goes
// to the log and stays on the device's screen for its length (2 s short, 3.5 s long).
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Widget {

	[Register ("android/widget/Toast", DoNotGenerateAcw=true)]
	public class Toast : Java.Lang.Object {

		string text;
		ToastLength duration;

		// The toasts shown and the uptime each goes at.
		internal static readonly List<KeyValuePair<string, long>> Shown = new List<KeyValuePair<string, long>> ();

		public static Toast MakeText (Context context, string text, ToastLength duration)
		{
			return new Toast { text = text, duration = duration };
		}

		public static Toast MakeText (Context context, Java.Lang.ICharSequence text, ToastLength duration)
		{
			return MakeText (context, text == null ? null : text.ToString (), duration);
		}

		public virtual void Show ()
		{
			Android.Util.Log.Info ("Toast", text);
			lock (Shown)
				Shown.Add (new KeyValuePair<string, long> (text, SystemClock.UptimeMillis () + (duration == ToastLength.Long ? 3500 : 2000)));
		}
	}
}
