/*
 * Converts each event to its wire object, keeps them in order in one JSON array, and sends that
 * batch in a single web service call; an empty batch is still sent.
 */
using System;

namespace Syroza.Selbevio.Reporting
{
    using Hyena.Json; 
    public static class KafkaEventsReporter
    {
        public static void PublishEvents(Action<bool> invokeCallback = null, params KafkaEvent[] kafkaEvents)
        {
            JsonArray jArr = new JsonArray ();
            foreach (var i in kafkaEvents) {
                JsonObject obj = i.ConvertToEventObject ();
                jArr.Add (obj);
            }

            SelbevioServices.WebService.SendReportingEventsToPublishEvents (jArr, invokeCallback);
        }
    }
}
