/*
 * A reporting event: a JSON object of fields plus an event type. ConvertToEventObject wraps the
 * fields for sending. The two static helpers build an ActionClicked event for an onboarding item,
 * from either a list item or a model, and publish it at once.
 */
namespace Syroza.Selbevio.Reporting
{
    using Syroza.Selbevio.UI;
    using Syroza.Selbevio.Data;
    using Hyena.Json;
    using System;
    using System.Collections.Generic;

    public class KafkaEvent : JsonObject
    {
        public KafkaEvent(KafkaEventType type, IDictionary<string, object> dict) : base(dict)
        {
            Type = type;
        }

        public KafkaEventType Type { get; private set; }

        public JsonObject ConvertToEventObject()
        {
            // The name is the enum member name, for example "ActionClicked".
            JsonObject meta = new JsonObject()
            {
                { "name", Type.ToString() }
            };

            JsonObject jObj = new JsonObject()
            {
                { "_meta", meta }
            };
            
            // Fields are copied after _meta, so a field named "_meta" would replace the meta
            // object.
            foreach (var kvp in this)
            {
                jObj[kvp.Key] = kvp.Value;
            }

            return jObj;
        }

        public static void PublishKafkaOnboardingEvent(KeyedListItem item, string objectTypeName, KafkaActionType action, KafkaDisplayActionType actionDisplayType, OriginatingContextType originatingContextType)
        {
            // Every value except objectKey is a string; objectKey keeps the list item's Key as it
            // is, and originatingUI is always "Onboarding".
            JsonObject jObj = new JsonObject()
            {
                   { "action", action.ToString() },   
                   { "actionDisplayType", actionDisplayType.ToString() },
                   { "objectKey", item.Key },     
                   { "objectName", item.PrimaryText },     
                   { "objectTypeName", objectTypeName },       
                   { "originatingUI", "Onboarding" },       
                   { "originatingContext", originatingContextType.ToString() }
            };

            KafkaEvent kafkaEvent = new KafkaEvent(KafkaEventType.ActionClicked, jObj);
            kafkaEvent.Publish();
        }

        public static void PublishKafkaOnboardingEvent(ObjectModel item, string objectTypeName, KafkaActionType action, KafkaDisplayActionType actionDisplayType, OriginatingContextType originatingContextType)
        {
            // Unlike the list item overload, this one converts the key and the name to strings.
            JsonObject jObj = new JsonObject()
                {
                   { "action", action.ToString() },   
                   { "actionDisplayType", actionDisplayType.ToString() }, 
                   { "objectKey", item.ObjectKey.ToString() },     
                   { "objectName", item.Name.ToString() },     
                   { "objectTypeName", objectTypeName },       
                   { "originatingUI", "Onboarding" },       
                   { "originatingContext", originatingContextType.ToString() }
            };

            KafkaEvent kafkaEvent = new KafkaEvent(KafkaEventType.ActionClicked, jObj);
            kafkaEvent.Publish();
        }
    }
}
