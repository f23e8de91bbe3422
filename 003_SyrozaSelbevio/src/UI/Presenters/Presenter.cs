/*
 * Base for presenters. It holds a non-null view and a session that defaults to
 * Session.Implementation. Dispose clears View and sets Disposed, which subclasses check in
 * asynchronous callbacks before touching View.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Hyena;
using Syroza.Selbevio.UI.Views;
using Syroza.Util;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public abstract class Presenter<TView> : IDisposable where TView : class, IView
    {
        protected readonly SessionImplementationBase session;

        protected Presenter(TView view, SessionImplementationBase session = null)
        {
            Conditions.CheckNotNull(view, "view");

            View = view;
            this.session = session ?? Session.Implementation;
        }

        protected TView View { get; private set; }
        protected bool Disposed { get; private set; }

        public virtual void Dispose()
        {
            View = null;

            Disposed = true;
        }
        
        /// <summary>
        /// Sends a segment event with the source's key, name, runtime type name and the originating
        /// UI; nothing is sent when metrics are unavailable or source is null.
        /// </summary>
        protected void SendActionMetrics(SegmentIOEventType eventType, Source source, string originatingUI)
        {
            if (Session.Metrics != null && source != null)
            {
                Dictionary<string, object> properties = new Dictionary<string, object> {
                    { "objectKey", source.ObjectKey.ToString () },
                    { "objectName", source.Name },
                    { "objectTypeName", source.GetType ().Name },
                    { "originatingUI", originatingUI }
                };
                Session.Metrics.SendSegmentEvent (eventType, properties);
            }
        }
    }
}
