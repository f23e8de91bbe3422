// Stand-in of the Android platform: android.text.SpannableString, fixed text with markup.
using Android.Runtime;

namespace Android.Text {

	[Register ("android/text/SpannableString", DoNotGenerateAcw=true)]
	public class SpannableString : Java.Lang.Object, ISpannable {

		readonly string text;

		public SpannableString (string source)
		{
			text = source;
			Spans = new SpanList ();
		}

		internal SpanList Spans { get; private set; }

		public void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			Spans.Set (what, start, end, flags, text.Length);
		}

		public override string ToString ()
		{
			return text;
		}
	}
}
