// Stand-in of the Android platform: the markup a spannable text keeps, and how it follows edits.
using System.Collections.Generic;

namespace Android.Text {

	sealed class SpanList {

		sealed class Span {
			public Java.Lang.Object What;
			public int Start, End;
			public SpanTypes Flags;
		}

		readonly List<Span> spans = new List<Span> ();

		// Setting an object already here moves it.
		public void Set (Java.Lang.Object what, int start, int end, SpanTypes flags, int length)
		{
			if (start < 0 || end < start || end > length)
				throw new Java.Lang.IndexOutOfBoundsException ("setSpan (" + start + " ... " + end + ") has bad bounds for length " + length);
			spans.RemoveAll (s => s.What == what);
			spans.Add (new Span { What = what, Start = start, End = end, Flags = flags });
		}

		// Text [start, end) became newLength characters: spans after it shift, spans over it
		// shrink to what is left, and a span edge at a pure insertion point moves after the new
		// text when its flag says point.
		public void Replace (int start, int end, int newLength)
		{
			foreach (var s in spans) {
				s.Start = Map (s.Start, start, end, newLength, ((int) s.Flags >> 4 & 3) == 2);
				s.End = System.Math.Max (s.Start, Map (s.End, start, end, newLength, ((int) s.Flags & 3) == 2));
			}
		}

		static int Map (int p, int start, int end, int newLength, bool point)
		{
			if (p < start || (p == start && !(point && start == end)))
				return p;
			if (p >= end)
				return p + newLength - (end - start);
			return start + newLength;
		}

		// Copies the spans of a spanned text placed at offset.
		public void CopyFrom (ISpanned text, int offset, int length)
		{
			var other = text is SpannableString ? ((SpannableString) text).Spans : text is SpannableStringBuilder ? ((SpannableStringBuilder) text).Spans : null;
			if (other == null)
				return;
			foreach (var s in other.spans)
				Set (s.What, s.Start + offset, s.End + offset, s.Flags, length);
		}
	}
}
