/*
 * Holds one ad-close report and converts it implicitly to a JsonObject that any JsonObject
 * parameter accepts. The result has a parsed "_meta" object from META_TAG plus the ad key string,
 * the client timestamp, the seconds played and the UTC offset.
 */
using Syroza.Data;
using Hyena.Json;

namespace Syroza.Selbevio.Reporting
{
    public class AdCloseEvent 
    {
        public const string VERSION = "0.1";

        public const string META_TAG = "{\"version\": 0.1, \"name\": \"AdClose\"}";

        public AdCloseEvent ()
        {
        }
    
        public ObjectKey AdKey { get; set; }

        public int ClientTs { get; set; }

        public int SecondsPlayed { get; set; }

        public float UtcOffset { get; set; }
    
        protected static JsonObject GeneratedJson (AdCloseEvent @event)
        {
            var odict = new JsonObject ();
            
            // Parsing META_TAG makes "_meta" a nested object in the output, not a string holding
            // JSON.
            odict.Add ("_meta", JsonObject.FromString (META_TAG));
            odict.Add ("adKey", @event.AdKey.ToString ());
            odict.Add ("clientTs", @event.ClientTs);
            odict.Add ("secondsPlayed", @event.SecondsPlayed);
            odict.Add ("utcOffset", @event.UtcOffset);
            return odict;        
        }

        public static implicit operator JsonObject (AdCloseEvent @event)
        {
            return GeneratedJson (@event);
        }
    }
}
