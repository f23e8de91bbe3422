/*
 * Clock helpers for reports: the current UTC time as whole seconds since the epoch, and the local
 * offset from UTC in hours, e.g. 5.5 for +05:30.
 */
using System;
using Hyena;

namespace Syroza.Selbevio.Reporting
{
    public static class ReportingUtil
    {
        public static int UtcSecondsSinceEpoch {
            get { return Convert.ToInt32 (DateTime.UtcNow.ToSecondsSinceEpoch ()); }
        }

        public static float UtcOffset {
            get { return (float)TimeZone.CurrentTimeZone.GetUtcOffset (DateTime.Now).TotalHours; }
        }
    }
}
