/*
 * Supplies the periodic timer that PlaybackEventReporter asks for and shares that one timer with a
 * position tick, which other code can receive through PositionTick. Two flags record which ticks
 * are wanted. Starting either tick creates the timer if none exists, and stopping either one
 * cancels the timer only when both flags are off. Each run, every 0.5 s, calls
 * NotifyEventTimerTick, raises PositionTick, or does both, as the flags direct, and Dispose
 * cancels the timer whatever the flags say.
 */
using System;
using Hyena;
using Hyena.Json;
using Syroza.Util;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Reporting
{
    public class PlaybackEventPositionReporter : PlaybackEventReporter, IDisposable
    {
        const string TAG = "PlaybackEventPositionReporter";

        bool event_tick_enabled;
        bool position_tick_enabled;

        readonly TimeSpan TIMER_INTERVAL = TimeSpan.FromSeconds (0.5); // How often we run the timer for ticking
        
        object monitor = new object ();
        /// <summary>
        /// Set before the timer is cancelled, so a second Dispose returns at the first check.
        /// </summary>
        volatile bool disposed = false;
        Future timer;
        
        public event EventHandler PositionTick;
        
        public PlaybackEventPositionReporter (ISelbevioPlayerBackend player, IMetrics metrics = null) : base (player, metrics)
        {   
        }
        
        public void Dispose ()
        {
            Dispose (true);
        }

        protected virtual void Dispose (bool disposing)
        {
            if (disposed || !disposing) return;

            disposed = true;
            StopTimer (true);
        }

        protected override void StartEventTimer ()
        {
            event_tick_enabled = true;
            StartTimer ();
        }
        
        protected override void StopEventTimer ()
        {
            event_tick_enabled = false;            
            StopTimer ();
        }
        
        public void StartPositionTimer ()
        {
            position_tick_enabled = true;
            StartTimer ();
        }
        
        public void StopPositionTimer ()
        {
            position_tick_enabled = false;
            StopTimer ();
        }
        
        private void StartTimer ()
        {
            lock (monitor) {
                // A running timer is reused; its delegate reads the flags on every run, so
                // enabling the second tick needs no new timer.
                if (timer != null) return;
                
                timer = Future.Schedule (TIMER_INTERVAL, delegate {
                    try {
                        if (event_tick_enabled) {
                            NotifyEventTimerTick ();
                        }
                        
                        if (position_tick_enabled) {
                            NotifyPositionTick ();
                        }
                    } catch (Exception e) {
                        Log.Error (TAG, e, "Exception in timer tick");
                    }

                    return TIMER_INTERVAL;
                });
            }
        }
        
        void StopTimer (bool force = false)
        {
            lock (monitor) {
                // Without force the timer stays alive while either tick is still enabled, e.g.
                // StopEventTimer leaves it running for position ticks.
                if ((force || (!position_tick_enabled && !event_tick_enabled)) && timer != null) {
                    timer.Cancel ();
                    timer = null;
                }
            }
        }
                
        void NotifyPositionTick ()
        {
            // Copied to a local first, so a handler removed after the null check cannot leave a
            // null delegate to call.
            var handler = PositionTick;
            if (handler != null) {
                handler (this, EventArgs.Empty);
            }
        }
    }
}
