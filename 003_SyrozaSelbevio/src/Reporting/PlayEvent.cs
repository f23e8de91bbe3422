/*
 * A JsonObject holding one playback sub-event. The constructor that takes an EventType writes the
 * type's string form under "type" and the current UTC epoch seconds under "timestamp". PlayTime
 * reads and writes a whole-second "playTime" entry. TrackPlayEvent builds on this class and
 * collects instances of it as its sub-events.
 */
using System;
using Hyena;
using Hyena.Json;
using Syroza.Util;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Reporting
{
    public class PlayEvent : JsonObject
    {
        /// <summary>
        /// Rebuilds an event from an existing dictionary; EventType keeps its default here because
        /// only the other constructor assigns it.
        /// </summary>
        protected PlayEvent (System.Collections.Generic.IDictionary<string, object> dict) : base (dict)
        {  
        }
        
        public PlayEvent (EventType eventType)
        {
            EventType = eventType;
            this["type"] = StringEnum.GetStringValue (eventType);
            this["timestamp"] = ReportingUtil.UtcSecondsSinceEpoch;
        }
        
        public PlayEvent (EventType eventType, TimeSpan? playTime) : this (eventType)
        {
            PlayTime = playTime;
        }
        
        public EventType EventType { get; private set; }
        
        public TimeSpan? PlayTime
        {
            get 
            {
                int playTimeSecs;
                if (TryGetValue<int>("playTime", out playTimeSecs)) {
                    return TimeSpan.FromSeconds(playTimeSecs);
                }
                return null;
            }
            set 
            {
                if (!value.HasValue)
                {
                    this.Remove("playTime");
                }
                else {
                    // Rounded with Math.Round to whole seconds, so 90.6 s is stored as 91; a null
                    // value removes the key instead.
                    this["playTime"] = (int)Math.Round(value.Value.TotalSeconds);
                }
            }
        }
        
    }
}
