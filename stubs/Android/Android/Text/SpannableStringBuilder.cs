// Stand-in of the Android platform: android.text.SpannableStringBuilder, text and markup that
// both change.
using System.Text;
using Android.Runtime;
using Java.Lang;

namespace Android.Text {

	[Register ("android/text/SpannableStringBuilder", DoNotGenerateAcw=true)]
	public class SpannableStringBuilder : Java.Lang.Object, IEditable {

		readonly StringBuilder text;

		public SpannableStringBuilder ()
			: this ("")
		{
		}

		public SpannableStringBuilder (string text)
		{
			this.text = new StringBuilder (text);
			Spans = new SpanList ();
		}

		internal SpanList Spans { get; private set; }

		public virtual int Length ()
		{
			return text.Length;
		}

		public SpannableStringBuilder Append (string text)
		{
			return Replace (this.text.Length, this.text.Length, new Java.Lang.String (text));
		}

		public virtual SpannableStringBuilder Append (ICharSequence text)
		{
			return Replace (this.text.Length, this.text.Length, text);
		}

		// The new text's own markup comes with it.
		public virtual SpannableStringBuilder Replace (int start, int end, ICharSequence tb)
		{
			if (start < 0 || end < start || end > text.Length)
				throw new IndexOutOfBoundsException ("replace (" + start + " ... " + end + ") has bad bounds for length " + text.Length);
			string s = tb.ToString ();
			text.Remove (start, end - start).Insert (start, s);
			// Unlike the platform, no watcher spans are told of the change, and spans lying inside
			// the replaced text are kept, where the platform drops exclusive-exclusive ones.
			Spans.Replace (start, end, s.Length);
			var spanned = tb as ISpanned;
			if (spanned != null)
				Spans.CopyFrom (spanned, start, text.Length);
			return this;
		}

		public void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			Spans.Set (what, start, end, flags, text.Length);
		}

		public override string ToString ()
		{
			return text.ToString ();
		}
	}
}
