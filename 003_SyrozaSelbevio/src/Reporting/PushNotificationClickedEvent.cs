/*
 * Holds a push-notification click report and converts it implicitly to a JsonObject. The object
 * has a "_meta" entry parsed from META_TAG, the numeric notification type and the object key
 * string, which is added as given even when it is null.
 */
using Hyena.Json;

namespace Syroza.Selbevio.Reporting
{
    public class PushNotificationClickedEvent 
    {
        public const string VERSION = "0.1";

        public const string META_TAG = "{\"version\": 0.1, \"name\": \"PushNotificationClicked\"}";

        public PushNotificationClickedEvent ()
        {
        }
    
        public int NotificationType { get; set; }

        public string ObjectKey { get; set; }
    
        protected static JsonObject GeneratedJson (PushNotificationClickedEvent @event)
        {
            var odict = new JsonObject ();
            
            odict.Add ("_meta", JsonObject.FromString (META_TAG));
            odict.Add ("notificationType", @event.NotificationType);
            odict.Add ("objectKey", @event.ObjectKey);
            return odict;        
        }

        public static implicit operator JsonObject (PushNotificationClickedEvent @event)
        {
            return GeneratedJson (@event);
        }
    }
}
