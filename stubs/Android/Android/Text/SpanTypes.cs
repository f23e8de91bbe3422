// Stand-in of the Android platform: the span flags of android.text.Spanned (SPAN_*). Bits 4-5
// say how the start moves when text is inserted at it, bits 0-1 the end: 1 (mark) stays, 2
// (point) moves after the new text.
using System;

namespace Android.Text {

	[Flags]
	public enum SpanTypes {
		InclusiveExclusive = 0x11,
		ExclusiveExclusive = 0x21,
		Composing = 0x100
	}
}
