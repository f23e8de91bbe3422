/*
 * Immutable record of one subscription period with its dates, its length and the trial and source
 * messages shown for it.
 */
using System;

namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// Immutable period of the subscription timeline read from one "timeline" entry.
    /// </summary>
    public class SubscriptionTimelineSegment
    {
        /// <summary>
        /// Positional arguments of the same types sit side by side (two DateTimes, then six
        /// strings), so swapped arguments compile and land in the wrong properties.
        /// </summary>
        public SubscriptionTimelineSegment(DateTime startDate, DateTime endDate, int length, string timeUnit, string sourceType, string startTrialMessage, string endTrialMessage, string sourceMessageHeadline, string sourceMessage)
        {
            StartDate = startDate;
            EndDate = endDate;
            Length = length;
            TimeUnit = timeUnit;
            SourceType = sourceType;
            StartTrialMessage = startTrialMessage;
            EndTrialMessage = endTrialMessage;
            SourceMessageHeadline = sourceMessageHeadline;
            SourceMessage = sourceMessage;
        }
        /// <summary>
        /// The constructor stores what it is given; nothing ties EndDate to StartDate, or either
        /// date to Length and TimeUnit.
        /// </summary>
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
        /// <summary>
        /// Length is a count of TimeUnit units.
        /// </summary>
        public int Length { get; private set; }
        public string TimeUnit { get; private set; }
        public string SourceType { get; private set; }
        public string StartTrialMessage { get; private set; }
        public string EndTrialMessage { get; private set; }
        public string SourceMessageHeadline { get; private set; }
        public string SourceMessage { get; private set; }
    }
}
