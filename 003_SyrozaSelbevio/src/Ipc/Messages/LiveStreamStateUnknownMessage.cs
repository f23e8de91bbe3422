/*
 * Message that reports a live stream whose state is unknown. It holds the source key, artist,
 * track name, and icon URI as JSON strings.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class LiveStreamStateUnknownMessage : Message
    {
        public LiveStreamStateUnknownMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.LiveStreamStateUnknownMessage; } }

        public Syroza.Data.ObjectKey SourceKey {
            get { 
                string key = GetJsonData <string> ("source_key");
                // A missing key returns the ObjectKey converted from a null string instead of
                // constructing one from null.
                return (key == null) ? ( Syroza.Data.ObjectKey ) ( string ) null : new Syroza.Data.ObjectKey (key); 
            }
            set { SetJsonData ("source_key", ( string ) value); }
        }

        public string ArtistName {
            get { return GetJsonData <string> ("artist_name"); }
            set { SetJsonData ("artist_name", value); }
        }

        public string TrackName {
            get { return GetJsonData <string> ("track_name"); }
            set { SetJsonData ("track_name", value); }
        }

        public Uri Icon {
            get { string uri = GetJsonData <string> ("icon");
            // A missing or empty value reads as null. A non-empty string that is not a valid URI
            // makes the Uri constructor throw.
            return String.IsNullOrEmpty (uri) ? null : new Uri (uri); }
            set {
                string val = null;
                // A null Uri is stored as a null JSON value, which the getter returns as null.
                if (value != null) val = value.ToString ();
                SetJsonData ("icon", val);
            }
        }
    }
}
