/*
 * Removes a source from the current user's favorites, sending a metrics event before the removal
 * and a reporting event after the call. The removal result goes to CommandCallback, and a failure
 * also shows an error toast. PublishKafkaEvent does not depend on the removal outcome, so it is
 * sent whether or not the removal succeeds.
 */
using System;
using System.Linq;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Reporting;

namespace Syroza.Selbevio.Commands
{
    public class RemoveFromFavoritesCommand : SourceCommand
    {
        public RemoveFromFavoritesCommand (Source source, string originatingUI, Action<bool> callback = null)
			: base (source, originatingUI, callback)
		{ }
		
		public override void Execute ()
		{
			SendSourceActionMetrics(Util.SegmentIOEventType.RemoveFromFavoritesClicked);
			
			Session.CurrentUser.Collection.RemoveFromFavorites(source, delegate (bool success) {
				if (CommandCallback != null) {
					CommandCallback (success);
				}
				
				if (!success) {
					UI.DialogManager.ShowToast(UI.ToastType.Error, Vernacular.Catalog.GetString("There was an error removing from your favorites"), true);
				}
			});
			
			PublishKafkaEvent();
		}
		
		private void PublishKafkaEvent()
		{
			Hyena.Json.JsonObject obj = new Hyena.Json.JsonObject {
				{"objectKey", source.ObjectKey.ToString()},
				{"objectName", source.Name},
				{"objectTypeName", source.GetType().Name},
				{"originatingUI", MetricsOriginatingUI},
				{"action", Reporting.KafkaActionType.RemoveFromFavorites.ToString()},
				{"actionDisplayType", Reporting.KafkaDisplayActionType.Button.ToString()},
			};

			// Context and key are sent only as a pair; if either is null or whitespace, neither
			// field is added.
			if(!String.IsNullOrWhiteSpace(OriginatingContext) 
			   && !String.IsNullOrWhiteSpace(OriginatingKey)) {
				obj["originatingContext"] = OriginatingContext;
				obj["originatingKey"] = OriginatingKey; 
			}
			
			// The event is built as an ActionClicked event carrying the object and origin fields
			// above.
			var connectEvent = new Reporting.KafkaEvent (Reporting.KafkaEventType.ActionClicked, obj);
			connectEvent.Publish();
		}
    }
}
