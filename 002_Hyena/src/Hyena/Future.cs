using System;
using System.Threading;

namespace Hyena
{
    //
    // An abstract base class used to asynchronously
    // device-down a computation that needs to be executed at any point in the (relative) near
    // future. For example, quickly scanning for changes in a music library when a user starts
    // Banshee, or sending batches of chagned song updates to be persisted inside the DBMS.
    //
    // In almost all cases the code in question operations from a main state, and we don't want
    // to run a single thread to do this work. This class allows code that does operate in this
    // main state to cause work to be done in the near future. It also allows the caller to
    // postpone (and in some cases, cancel) the work it qued to be done.
    //
    // ie: if the user started Banshee and quit it immediately, or switched to another view in
    // the middle, Future would allow us to avoid scaning the library.
    //
    public abstract class Future : ICancelable
    {
        protected internal Future ()
        {
        }

        //
        //
        // Queues a function to be run in the near-future.
        //
        // @param state Optional parameter passed into the function to avoid Closure GC overhead.
        // @param handler Function to run in the near-future.
        //
        //
        public static Future<T> Schedule<T> (TimeSpan dueTime, FutureHandler<T> handler, T state = default(T), Action<Action> dispatcher = null)
        {
            return Future<T>.Schedule (dueTime, handler, state, dispatcher);
        }

        /// <summary>
        /// The handler returns true to run again after period; false maps to TimeSpan.MinValue,
        /// which Execute treats as negative and so stops the timer.
        /// </summary>
        public static ICancelable Schedule<T> (TimeSpan dueTime, TimeSpan period, Func<T, bool> handler, T state, Action<Action> dispatcher = null)
        {
            if (handler == null) {
                throw new ArgumentNullException ("handler");
            }

            return Schedule<T> (dueTime, (future) => handler (future.State) ? period : TimeSpan.MinValue, state, dispatcher);
        }

        public static ICancelable ScheduleOnce<T> (TimeSpan dueTime, Action handler, T state = default(T), Action<Action> dispatcher = null)
        {
            if (handler == null) {
                throw new ArgumentNullException ("handler");
            }

            // Returning null from the handler means there is no next due time, so the timer is
            // disposed after one run.
            return Schedule<T> (dueTime, (future) => { handler (); return null; }, state, dispatcher);
        }

        public static Future Schedule (TimeSpan dueTime, FutureHandler<object> handler, Action<Action> dispatcher = null)
        {
            return Schedule<object> (dueTime, handler, null, dispatcher);
        }

        public static ICancelable Schedule (TimeSpan dueTime, TimeSpan period, Func<bool> handler, Action<Action> dispatcher = null)
        {
            if (handler == null) {
                throw new ArgumentNullException ("handler");
            }

            return Schedule (dueTime, (future) => handler () ? period : TimeSpan.MinValue, dispatcher);
        }

        public static ICancelable ScheduleOnce (TimeSpan dueTime, Action handler, Action<Action> dispatcher = null)
        {
            return ScheduleOnce<object> (dueTime, handler, null, dispatcher);
        }

        /// <summary>
        /// Cancels the earlier call before scheduling a fresh one, so only the last call in a burst
        /// runs, wait after it; pass the returned value back in as previouslyCalled.
        /// </summary>
        public static ICancelable Debounce (ICancelable previouslyCalled, TimeSpan wait, Action action, Action<Action> dispatcher = null)
        {
            if (previouslyCalled != null) {
                previouslyCalled.Cancel ();
                return Debounce (null, wait, action, dispatcher);
            } else {
                return ScheduleOnce (wait, action, dispatcher);
            }
        }

        //
        // While each Future can hold its own State, the available methods
        // don't allow us to know which T we're dealing with here.
        // But by splitting these functions up, we can user certian
        // operations outside of the generic scope (Cancel, DueTime)
        //
        public abstract void Cancel ();
        public abstract TimeSpan DueTime { get; }
    }

    public sealed class Future<T>: Future
    {
        public Future ()
        {
        }

        private Timer timer;
        private FutureHandler<T> handler;
        private Action<Action> dispatcher;
        private volatile bool cancelled;
        private TimeSpan due_time;
        private readonly object monitor = new object ();

        public bool IsCancelled {
            get { return cancelled; }
        }

        public T State {
            get; private set;
        }

        public override TimeSpan DueTime {
            get { return due_time; }
        }

        public static Future<T> Schedule (TimeSpan dueTime, FutureHandler<T> handler, T state = default(T),  Action<Action> dispatcher = null)
        {
            if (handler == null) {
                throw new ArgumentNullException ("handler");
            }

            var future = new Future<T> () {
                State = state,
                due_time = dueTime,
                handler = handler,
                dispatcher = dispatcher
            };

            future.Schedule ();

            return future;
        }

        public override void Cancel ()
        {
            lock (monitor) {
                cancelled = true;
                DisposeTimer ();
            }
        }

        private void DisposeTimer ()
        {
            if (timer != null) {
                timer.Dispose ();
                timer = null;
            }
        }

        private void Schedule ()
        {
            lock (monitor) {
                // A due time of TimeSpan.MaxValue never starts a timer, so the future stays
                // pending until cancelled.
                if (DueTime == TimeSpan.MaxValue) {
                    return;
                }

                DisposeTimer ();
                // One-shot timer; repetition comes only from Execute rescheduling with the
                // handler's returned due time. The callback goes through the dispatcher, so
                // Execute may run on another thread.
                timer = new Timer (x => Dispatch (Execute), null, DueTime, Timeout.InfiniteTimeSpan);
            }
        }

        private void Execute ()
        {
            // The handler runs under monitor, so Cancel from another thread waits for it to
            // finish; the cancelled check afterwards stops a reschedule once the handler has
            // cancelled.
            lock (monitor) {
                if (cancelled) {
                    return;
                }
                var next_due_time = handler (this);
                // Rescheduling needs a non-null, non-negative result; for example, returning
                // TimeSpan.FromSeconds(2) runs again two seconds later, while null or a negative
                // value ends the future.
                if (!cancelled && next_due_time.HasValue && next_due_time.Value >= TimeSpan.Zero) {
                    due_time = next_due_time.Value;
                    Schedule ();
                } else {
                    DisposeTimer ();
                }
            }
         }

        /// <summary>
        /// With no dispatcher the action runs on the timer's thread-pool thread.
        /// </summary>
        private void Dispatch (Action action)
        {
            if (dispatcher != null) {
                dispatcher (action);
            } else {
                action ();
            }
        }
    }
}
