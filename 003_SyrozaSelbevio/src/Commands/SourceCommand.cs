/*
 * Base for commands that act on one source. It keeps the source, the originating UI name used in
 * metrics and an optional originating context and key, and it builds the property set sent with
 * segment events.
 */
using System;
using System.Collections.Generic;

using Syroza.Selbevio.UI;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Commands
{
    public abstract class SourceCommand : BaseCommand
    {
        public SourceCommand (Source source, string originatingUI, Action<bool> callback = null)
			: base (callback)
		{
            this.source = source;
            MetricsOriginatingUI = originatingUI;
        }
		
		protected string MetricsOriginatingUI {
		get;
		set;
     	}
		
	public string OriginatingContext {
		get;
		set;
	}
		
	public string OriginatingKey {
		get;
		set;
	}
		
        /// <summary>
        /// Builds a new dictionary on each read. Subclasses override it to describe another object,
        /// as StationVoteCommand does for the voted track.
        /// </summary>
        protected virtual Dictionary<string, object> SegmentProperties
        {
            get
            {
                return new Dictionary<string, object>() {
					{"objectKey", source.ObjectKey.ToString()}, {"objectName", source.Name}, 
					{"objectTypeName", source.GetType().Name}, {"originatingUI", MetricsOriginatingUI}};
            }
        }

        protected virtual void SendSourceActionMetrics(SegmentIOEventType eventType)
        {
            // Skips the event when metrics are unavailable or the source is null, so
            // SegmentProperties is never read with a null source.
            if (Session.Metrics != null && source != null)
            {
                Session.Metrics.SendSegmentEvent(eventType, SegmentProperties);
            }
        }
		
		protected Source source;
	}
}
