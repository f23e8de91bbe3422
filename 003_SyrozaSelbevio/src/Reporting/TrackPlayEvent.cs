/*
 * The top-level play record for one track: a PlayEvent that also stores the device type,
 * connection and system details, the track key and an "events" array. PlaybackEventReporter
 * appends sub-events such as pauses, skips and errors to that array. The typed properties read and
 * write entries of the underlying dictionary, so they appear in the serialized JSON, while
 * ShouldSendToServer, PlayedPastSignificantTime and Paused are plain properties kept outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hyena;
using Hyena.Json;
using Syroza.Data;
using Syroza.Util;
using Syroza.Selbevio.MobileCarrier;

namespace Syroza.Selbevio.Reporting
{
    public sealed class TrackPlayEvent : PlayEvent
    {
        const string TAG = "TrackPlayEvent";
        JsonArray sub_events;
        
        TrackPlayEvent (IDictionary<string, object> dict) : base (dict)
        {
            // Reattaches the parsed "events" array, so AddEvent appends to the same array that is
            // serialized.
            sub_events = (JsonArray) this["events"];
        }
        
        public TrackPlayEvent (ObjectKey key, EventType type) : base (type)
        {
            this["device"] = (int)Session.DeviceType;
            this["events"] = sub_events = new JsonArray ();
            
            // If a lookup fails, it is logged and the fields after it stay unset, while the fields
            // already assigned are kept.
            try {
                this["wifi"] = Session.IsWifiConnectionAvailable;
                this["mobileCarrier"] = MobileCarrierHelper.CarrierName;
                this["appVersion"] = Session.AppVersion;
                this["systemModel"] = Session.SystemModel;
                this["systemVersion"] = Session.SystemVersion;
                this["systemInfo"] = Session.SystemExtendedInfo;
            } catch (Exception e) {
                Log.Error (TAG, e, "Could not get additional play metadata!");
            }                       

            // Set after the try block, so the key is present even when the metadata lookups fail.
            TrackKey = key;
        }

        public TrackPlayEvent CreateCopy ()
        {
            // Copies by serializing to a string and parsing it back, so the copy shares no objects
            // with this event; the three plain flags are not in the JSON and start out false.
            return new TrackPlayEvent (JsonObject.FromString (this.ToString ()));
        }

        public ObjectKey TrackKey {
            get { return (ObjectKey) GetValueOrDefault<string>("key"); }
            private set { this["key"] = (string) value; }
        }

        public ObjectKey SourceKey {
            get { return (ObjectKey) GetValueOrDefault<string>("sourceKey"); }
            set { this["sourceKey"] = (string) value; }
        }

        public string StreamType {
            get { return GetValueOrDefault<string>("streamType"); }
            set { this["streamType"] = value; }
        }

        public bool IsStreamableOffline {
            get { return GetValueOrDefault<bool>("tethered"); }
            set { this["tethered"] = value; }
        }
                
        public bool ShouldSendToServer { get; set; }
        
        public bool PlayedPastSignificantTime { get; set; }
        
        public bool Paused { get; set; }
        
        public void AddEvent (PlayEvent playEvent)
        {
            sub_events.Add (playEvent);
        }
        
        public List<PlayEvent> SubEvents {
            get {
                // A new list is built on every read, so changes to it do not affect the event.
                return sub_events.Cast<PlayEvent> ().ToList ();
            }
        }       
    }
}
