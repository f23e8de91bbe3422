using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Hyena
{
    // Coalesces quick events from many sources into single periodic updates.
    // This is most useful for callbacks from INotifyPropertyChanged.
    // For example: if you want to update the UI every time the filesize property
    // of a song actively downloading changes, then the INotifyPropertyChanged event
    // for that would update every 2-20 milliseconds... EventThrottler will send out
    // a maximum of one notification for a property bag per second (or whatever the
    // window duration is.
    public class EventThrottler : IDisposable
    {
        /// <summary>
        /// Volatile, but every read and write happens under monitor; disposal is checked again in
        /// model_PropertyChanged so events racing with Dispose are dropped.
        /// </summary>
        private volatile bool is_disposed;
        private readonly object monitor = new object();
        private readonly TimeSpan interval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Per model: no key means idle, so the next event fires at once; a null value means a
        /// window is open with nothing pending; a non-null value is the latest event held for the
        /// next flush.
        /// </summary>
        private readonly IDictionary<object, Action> scheduled = new Dictionary<object, Action> ();
        private readonly List<INotifyPropertyChanged> models = new List<INotifyPropertyChanged> ();

        private System.ComponentModel.PropertyChangedEventHandler handler;
        public EventThrottler (PropertyChangedEventHandler handler)
        {
            this.handler = handler;
        }

        public void Add (INotifyPropertyChanged model)
        {
            lock (monitor) {
                if (is_disposed) {
                    return;
                }

                models.Add (model);
                model.PropertyChanged += model_PropertyChanged;
            }
        }

        public void Remove (INotifyPropertyChanged model)
        {
            lock (monitor) {
                if (is_disposed) {
                    return;
                }

                models.Remove (model);
                model.PropertyChanged -= model_PropertyChanged;
            }
        }

        public void Dispose ()
        {
            lock (monitor) {
                if (is_disposed) {
                    return;
                }

                models.ForEach (model => model.PropertyChanged -= model_PropertyChanged);
                models.Clear ();
                scheduled.Clear ();
                handler = null;
                is_disposed = true;
            }
        }

        /// <summary>
        /// The first event for a model goes out immediately; later events in the same window
        /// overwrite nothing, only the first one after a flush is kept.
        /// </summary>
        private void model_PropertyChanged (object model, PropertyChangedEventArgs e)
        {
            lock (monitor) {
                if (is_disposed || handler == null) {
                    return;
                }

                Action value;
                if (!scheduled.TryGetValue (model, out value)) {
                    handler (model, e);
                    scheduled[model] = null;
                    Future.ScheduleOnce (interval, () => Flush (model), ThreadAssist.ProxyToMain);
                } else if (value == null) {
                    // Only the first event after a window opens is stored; further events in that
                    // window are dropped until Flush runs it.
                    scheduled[model] = () => handler (model, e);
                }
            }
        }

        /// <summary>
        /// A pending action is run and the window restarted, so a steady stream yields one call per
        /// interval; an empty window ends tracking for the model.
        /// </summary>
        private void Flush (object model)
        {
            Action action = null;
            lock (monitor) {
                if (scheduled.TryGetValue (model, out action)) {
                    if (action != null) {
                        scheduled[model] = null;
                        Future.ScheduleOnce (interval, () => Flush (model), ThreadAssist.ProxyToMain);
                    } else {
                        scheduled.Remove (model);
                    }
                }
            }

            // Called outside the lock so the handler can call back into Add or Remove without
            // holding monitor.
            if (action != null) {
                action ();
            }
        }
    }
}
