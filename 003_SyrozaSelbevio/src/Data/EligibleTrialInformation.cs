/*
 * Immutable record of one trial offer: its type and subtype, the start headline and message, and a
 * length with its time unit. FutureSubscriptionTimeline builds these from JSON and looks them up
 * by TrialType; the setters are private, so values are fixed at construction.
 */
using Syroza.Selbevio;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Data
{
    public class EligibleTrialInformation
    {
        public EligibleTrialInformation(EligibleTrialType trialType, EligibleTrialSubType subType, string startTrialHeadline, string startTrialMessage, int trialLength, string timeUnit)
        {
            TrialType = trialType;
            TrialSubType = subType;
            StartTrialHeadline = startTrialHeadline;
            StartTrialMessage = startTrialMessage;
            TrialLength = trialLength;
            TimeUnit = timeUnit;

        }
        public EligibleTrialType TrialType { get; private set; }
        public EligibleTrialSubType TrialSubType { get; private set; }
        public string StartTrialHeadline { get; private set; }
        public string StartTrialMessage { get; private set; }
        public int TrialLength { get; private set; }
        public string TimeUnit { get; private set; }
    }
}
