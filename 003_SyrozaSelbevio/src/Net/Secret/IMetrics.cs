/*
 * Contract for reporting analytics. It covers subscribe, register and follow events, track plays,
 * free-form JSON events, Segment identify, event and screen calls, mobile app tracking, and model
 * requests and cache hits by key.
 */
using System.Collections.Generic;

using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Reporting;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Net.Secret
{
	public interface IMetrics
	{
        void Subscribed();
        void Registered();
        /// <summary>
        /// The only member that returns a value, a bool, for a logged JSON event description.
        /// </summary>
        bool LogEvent (JsonObject eventDescription);
        void TrackPlayed (TrackPlayEvent playEvent);
        void UserFollowed ();
        void IdentifySegmentUser (User user);
        /// <summary>
        /// Both property dictionaries are optional and default to null, so callers may pass only
        /// the event type; the screen-viewed call below has the same shape.
        /// </summary>
        void SendSegmentEvent (SegmentIOEventType eventType, Dictionary<string, object> properties = null, Dictionary<string, object> UserPropertyUpdates = null);
        void SendSegmentScreenViewedEvent (SegmentIOEventType eventType, Dictionary<string, object> properties = null, Dictionary<string, object> UserPropertyUpdates = null);
        void SendMobileAppTrackingEvent (string eventName);
        void SetMobileAppTrackingUserId (string userId);

        void ModelRequested (ObjectKey key);
        void CacheHitOnModel (ObjectKey key);
	}
}
