/*
 * Holds one ad-click report and converts it implicitly to a JsonObject, so an instance can be
 * passed wherever a JsonObject is expected. The JSON has a "_meta" object built from META_TAG, the
 * ad key as a string, the client timestamp, the seconds played and the UTC offset.
 */
using Syroza.Data;
using Hyena.Json;

namespace Syroza.Selbevio.Reporting
{
    public class AdClickEvent 
    {
        public const string VERSION = "0.1";

        public const string META_TAG = "{\"version\": 0.1, \"name\": \"AdClick\"}";

        public AdClickEvent ()
        {
        }
    
        public ObjectKey AdKey { get; set; }

        public int ClientTs { get; set; }

        public int SecondsPlayed { get; set; }

        public float UtcOffset { get; set; }
    
        protected static JsonObject GeneratedJson (AdClickEvent @event)
        {
            var odict = new JsonObject ();
            
            // META_TAG is parsed here, so "_meta" is written as a nested JSON object rather than a
            // quoted string.
            odict.Add ("_meta", JsonObject.FromString (META_TAG));
            odict.Add ("adKey", @event.AdKey.ToString ());
            odict.Add ("clientTs", @event.ClientTs);
            odict.Add ("secondsPlayed", @event.SecondsPlayed);
            odict.Add ("utcOffset", @event.UtcOffset);
            return odict;        
        }

        public static implicit operator JsonObject (AdClickEvent @event)
        {
            return GeneratedJson (@event);
        }
    }
}
