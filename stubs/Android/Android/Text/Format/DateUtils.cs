// Stand-in of the Android platform: android.text.format.DateUtils. Dates are shown in the local
// time zone with the month names of the host's culture, in the order of an English locale.
using System;
using System.Globalization;
using Android.Content;
using Android.Runtime;

namespace Android.Text.Format {

	[Register ("android/text/format/DateUtils", DoNotGenerateAcw=true)]
	public class DateUtils : Java.Lang.Object {

		// E.g. ShowDate | ShowYear gives "January 5, 2014"; with AbbrevMonth, "Jan 5, 2014".
		public static string FormatDateTime (Context context, long millis, FormatStyleFlags flags)
		{
			DateTime date = DateTimeOffset.FromUnixTimeMilliseconds (millis).LocalDateTime;
			string pattern = (flags & FormatStyleFlags.AbbrevMonth) != 0 ? "MMM d" : "MMMM d";
			if ((flags & FormatStyleFlags.ShowYear) != 0)
				pattern += ", yyyy";
			return date.ToString (pattern, CultureInfo.CurrentCulture);
		}
	}
}
