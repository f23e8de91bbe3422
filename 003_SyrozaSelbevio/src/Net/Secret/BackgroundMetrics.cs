/*
 * Implements the metrics interface for the background side. Play events and raw JSON events are
 * queued in a local user event log, and model request and cache hit counts go to the static
 * Metrics counters. Segment events are packaged as messages on the session's message bus. Identify
 * and alias calls only log a warning, and the remaining members do nothing.
 */
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Reporting;
using Syroza.Selbevio.Util;
using Syroza.Data;

using Hyena.Json;


namespace Syroza.Selbevio.Net.Secret
{
    public class BackgroundMetrics : IMetrics
    {
        const string TAG = "BackgroundMetrics";
        UserEventLog event_log = new UserEventLog();

        public BackgroundMetrics()
        {

        }

        public void Subscribed() {}
        public void Registered() {}
        public void UserFollowed(){ }

        public bool LogEvent(JsonObject eventDescription)
        {
            // Returns whether the log accepted the event; TrackPlayed below discards that result.
            return event_log.EnqueueEvent(eventDescription);
        }

        public void TrackPlayed (TrackPlayEvent playEvent)
        {
            event_log.EnqueueEvent (playEvent);
        }

        public void ModelRequested(ObjectKey key)
        {
            Metrics.ModelRequested();
        }

        public void CacheHitOnModel(ObjectKey key)
        {
            Metrics.CacheHitOnModel();
        }
        
        public void IdentifySegmentUser (User user)
        {
            Hyena.Log.Warning (TAG, "Called BackgroundMetrics.IdentifySegmentUser");
        }
        
        public void AliasSegmentUser (string previousId, string newId)
        {
            Hyena.Log.Warning (TAG, "Called BackgroundMetrics.AliasSegmentUser");
        }
        
        public void SendSegmentEvent(SegmentIOEventType eventType, Dictionary<string, object> eventData, Dictionary<string, object> UserPropertyUpdates = null)
        {
            // A null eventData produces an empty JSON object, so a message is still sent with no
            // properties.
            JsonObject data = new JsonObject();

            if (eventData != null) {
                foreach (var kvPair in eventData) {
                    data.Add(kvPair.Key, kvPair.Value);
                }
            }

            // The event type travels as its enum name and the data as serialized JSON text.
            SegmentIOMessage eventMessage = new SegmentIOMessage(TAG) {
                SegmentType = eventType.ToString(),
                SegmentData = data.ToString()
            };

            Session.MessageBus.Send(eventMessage);
        }

        public void SendSegmentScreenViewedEvent(SegmentIOEventType eventType, Dictionary<string, object> eventData, Dictionary<string, object> UserPropertyUpdates = null)
        {
        }
        
        public void SendMobileAppTrackingEvent(string eventName)
        {
            
        }
        
        public void SetMobileAppTrackingUserId(string userId)
        {
            
        }
    }
}
