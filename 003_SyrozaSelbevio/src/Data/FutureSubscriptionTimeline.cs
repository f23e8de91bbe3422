/*
 * Parses a subscription JSON object into two lists, timeline segments and eligible trials, and
 * answers lookups on them. The constructor fills eligible trials first, then timeline segments,
 * passing each array element to a private Add method that reads its fields and appends one record.
 * Public getters search those lists in array order and return the first match, or null. When the
 * constructor gets null, both lists stay null, and every getter then returns null instead of
 * searching.
 */
using System;
using System.Collections.Generic;
using Hyena.Json;
using Syroza.Selbevio;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Data
{
    /*{"timeline":[{"endDate":"2013-05-21T00:19:48.000Z","length":30,"source":"Countdown","startDate":"2013-04-21T00:19:48.000Z"}],"eligibleTrials":[{"length":30,"trialSubtype":"SelectPlaylist","trialType":"NegativeOption"}]}*/
    public class FutureSubscriptionTimeline
    {
        #region Private Fields

        /// <summary>
        /// Null only when the constructor received null JSON; otherwise created before parsing, and
        /// possibly left empty.
        /// </summary>
        List<SubscriptionTimelineSegment> timeline;
        List<EligibleTrialInformation> eligible_trials;

        #endregion

        public FutureSubscriptionTimeline(JsonObject timelineJsonObject)
        {
            // Both lists are created only inside this branch, so the Add methods must never run
            // before it.
            if (timelineJsonObject != null)
            {
                timeline = new List<SubscriptionTimelineSegment>();
                eligible_trials = new List<EligibleTrialInformation>();

                if (timelineJsonObject.ContainsKey("eligibleTrials"))
                {
                    // The array is cast to JsonArray and each element to JsonObject, so a
                    // different JSON shape throws InvalidCastException out of the constructor.
                    foreach (JsonObject eligibleTrialObject in (JsonArray)timelineJsonObject["eligibleTrials"])
                    {
                        AddEligibleTrial(eligibleTrialObject);
                    }
                }

                if (timelineJsonObject.ContainsKey("timeline"))
                {
                    foreach (JsonObject timelineSegmentObject in (JsonArray)timelineJsonObject["timeline"])
                    {
                        AddTimelineSegment(timelineSegmentObject);
                    }
                }
            }
        }

        #region Public Properties


        public EligibleTrialInformation GetMobileTrialInformation()
        {
            return GetTrialInformationForType(EligibleTrialType.Mobile48HourTrial);
        }

        public EligibleTrialInformation GetNegativeOptionTrialInformation()
        {
            return GetTrialInformationForType(EligibleTrialType.NegativeOption30DayTrial);
        }

        public EligibleTrialInformation GetSelectNegativeOptionTrialInformation()
        {
            return GetTrialInformationForType(EligibleTrialType.SelectNegativeOptionTrial);
        }

        /// <summary>
        /// Returns the first segment whose sourceMessage object supplied both a non-empty headline
        /// and a non-empty message; segments without that object carry empty strings and are
        /// skipped.
        /// </summary>
        public SubscriptionTimelineSegment GetTrialAutostartedSegment()
        {
            if (timeline == null)
                return null;

            foreach (SubscriptionTimelineSegment sts in timeline)
            {
                if (sts != null && !String.IsNullOrEmpty(sts.SourceMessageHeadline) && !String.IsNullOrEmpty(sts.SourceMessage))
                    return sts;
            }
            
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Linear scan in JSON order; with duplicate trial types the first entry wins and later
        /// ones are never returned. Null entries are skipped.
        /// </summary>
        private EligibleTrialInformation GetTrialInformationForType(EligibleTrialType trialType)
        {
            if (eligible_trials == null)
                return null;

            foreach (EligibleTrialInformation info in eligible_trials)
            {
                if (info != null)
                {
                    if(info.TrialType == trialType)
                        return info;

                }
            }

            return null;
        }


        private void AddTimelineSegment(JsonObject json)
        {
            DateTime startDate = json.GetDateTime("startDate");
            DateTime endDate = json.GetDateTime("endDate");
            var length = json.GetValueOrDefault<int>("length");
            var timeUnit = json.GetValueOrDefault<string>("timeunit");
            var sourceType = json.GetValueOrDefault<string>("source");
            var startMessage = json.GetValueOrDefault<string>("startTrialMessage");
            var endTrialMessage = json.GetValueOrDefault<string>("endTrialMessage");
            // These stay empty strings when sourceMessage is missing or not an object, which
            // GetTrialAutostartedSegment treats as having no message.
            string sourceMessage = string.Empty;
            string sourceMessageHeadline = string.Empty;

            // The is-check avoids a cast failure when sourceMessage holds a non-object value.
            if (json.ContainsKey("sourceMessage") && json["sourceMessage"] is JsonObject)
            {
                JsonObject trialMessage = (JsonObject)json["sourceMessage"];
                sourceMessageHeadline = trialMessage.GetValueOrDefault<string>("headline");
                sourceMessage = trialMessage.GetValueOrDefault<string>("message");
            }

            SubscriptionTimelineSegment ep = new SubscriptionTimelineSegment(startDate, endDate, length, timeUnit, sourceType, startMessage, endTrialMessage, sourceMessageHeadline, sourceMessage);
            timeline.Add(ep);
        }

        private void AddEligibleTrial(JsonObject json)
        {
            // None is kept only when the key is absent; when the key is present,
            // StringEnum.TryParse sets the value.
            EligibleTrialType trialType = EligibleTrialType.None;
            EligibleTrialSubType trialSubtype = EligibleTrialSubType.None;

            if (json.ContainsKey("trialType"))
                StringEnum.TryParse(json.GetValueOrDefault<string>("trialType"), out trialType);

            if (json.ContainsKey("trialSubtype"))
                StringEnum.TryParse(json.GetValueOrDefault<string>("trialSubtype"), out trialSubtype);

            var length = json.GetValueOrDefault<int>("length");
            var timeUnit = json.GetValueOrDefault<string>("timeunit");

            string startTrialMessage = string.Empty;
            string startTrialMessageHeadline = string.Empty;

            // A missing or non-object startTrialMessage leaves both headline and message as empty
            // strings.
            if (json.ContainsKey("startTrialMessage") && json["startTrialMessage"] is JsonObject)
            {
                JsonObject trialMessage = (JsonObject)json["startTrialMessage"];
                startTrialMessageHeadline = trialMessage.GetValueOrDefault<string>("headline");
                startTrialMessage = trialMessage.GetValueOrDefault<string>("message");
            }

            // The trial is appended even if its type stayed None, so such entries sit in the list
            // although no public getter asks for None.
            EligibleTrialInformation info = new EligibleTrialInformation(trialType, trialSubtype, startTrialMessageHeadline, startTrialMessage, length, timeUnit);
            eligible_trials.Add(info);
           
        }
        #endregion
    }
}
