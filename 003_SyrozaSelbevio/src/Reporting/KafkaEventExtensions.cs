/*
 * Publish shortcuts for one event or a sequence of events. A null argument sends nothing and never
 * invokes the callback; a sequence is copied to an array before sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syroza.Selbevio.Reporting
{
    public static class KafkaEventExtensions
    {
        public static void Publish(this KafkaEvent kafkaEvent, Action<bool> invokeCallback = null)
        {
            if (kafkaEvent != null)
            {
                KafkaEventsReporter.PublishEvents(invokeCallback, kafkaEvent);
            }
        }

        public static void Publish(this IEnumerable<KafkaEvent> kafkaEvents, Action<bool> invokeCallback = null)
        {
            if (kafkaEvents != null)
            {
                KafkaEventsReporter.PublishEvents(invokeCallback, kafkaEvents.ToArray());
            }
        }
    }
}
