// Stand-in of the Android platform: the flags of android.text.format.DateUtils (FORMAT_*).
using System;

namespace Android.Text.Format {

	[Flags]
	public enum FormatStyleFlags {
		ShowYear = 0x4,
		ShowDate = 0x10,
		AbbrevMonth = 0x10000
	}
}
