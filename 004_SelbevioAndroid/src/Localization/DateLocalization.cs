/*
 * Extension methods that turn a DateTime into locale-formatted date text through Android's
 * DateUtils, using the application instance as the context.
 */
using System;
using Hyena;
using Selbevio.Android;

namespace Selbevio.Android.Localization
{
    /// <summary>
    /// This class provides Locale sensitive translations of dates into human readable text.
    /// </summary>
    public static class DateLocalization
    {
        public static string GetLocalizedDate(this DateTime date)
        {
            var context = Application.Instance;
            // Shows the date and year with an abbreviated month name, the shorter of the two
            // forms.
            return global::Android.Text.Format.DateUtils.FormatDateTime(context, date.ToMillisecondsSinceEpoch(), global::Android.Text.Format.FormatStyleFlags.AbbrevMonth | global::Android.Text.Format.FormatStyleFlags.ShowDate | global::Android.Text.Format.FormatStyleFlags.ShowYear);
        }

        public static string GetLongLocalizedDate(this DateTime date)
        {
            var context = Application.Instance;

            // Same flags as above but without AbbrevMonth, so the month name is written out in
            // full.
            return global::Android.Text.Format.DateUtils.FormatDateTime(context, date.ToMillisecondsSinceEpoch(), global::Android.Text.Format.FormatStyleFlags.ShowDate | global::Android.Text.Format.FormatStyleFlags.ShowYear);
        }
    }
}
