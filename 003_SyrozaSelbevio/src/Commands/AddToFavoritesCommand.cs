/*
 * Adds the command's source to the current user's favorites. It sends a metrics event, starts the
 * add with a callback, and publishes a Kafka action event for the click. The Kafka event goes out
 * right after the add is requested, without waiting for the result. On failure the callback gets
 * false and an error toast is shown.
 */
using System;

using Hyena.Json;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Reporting;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Commands
{
    public class AddToFavoritesCommand : SourceCommand
    {
        public AddToFavoritesCommand (Source source, string originatingUI, Action<bool> callback = null) : base (source, originatingUI, callback)
        {
        }
    
        public override void Execute ()
        {
            SendSourceActionMetrics (SegmentIOEventType.AddToFavoritesClicked);

            // The caller's callback runs before the error toast.
            Session.CurrentUser.Collection.AddToFavorites(source, success => {
                if (CommandCallback != null) {
                    CommandCallback(success);
                }

                if(!success) {
                    DialogManager.ShowToast(ToastType.Error, Vernacular.Catalog.GetString("There was an error adding to your favorites") );
                }
            });

            PublishKafkaEvent();
        }

        // Parses a source into a Json object and publishes a kafka event
        private void PublishKafkaEvent() {
            // objectTypeName is the runtime class name of the source.
            var kafkaJson = new JsonObject() {
                {"objectKey", source.ObjectKey.ToString()},
                {"objectName", source.Name},
                {"objectTypeName", source.GetType().Name},
                {"originatingUI", MetricsOriginatingUI },
                {"action", KafkaActionType.AddToFavorites.ToString() },
                {"actionDisplayType", KafkaDisplayActionType.Button.ToString() }
            };

            // Context and key are included only when both are non-blank. If either is blank,
            // neither is added.
            if(!string.IsNullOrWhiteSpace(OriginatingContext) && !string.IsNullOrWhiteSpace(OriginatingKey)) {
                kafkaJson["originatingContext"] = OriginatingContext;
                kafkaJson["originatingKey"] = OriginatingKey;
            }

            var evt = new KafkaEvent(KafkaEventType.ActionClicked, kafkaJson);

            evt.Publish();
        }
    }
}
