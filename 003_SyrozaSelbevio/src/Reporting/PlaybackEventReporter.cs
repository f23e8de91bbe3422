/*
 * Builds one TrackPlayEvent per track from the player's lifecycle calls and hands it to
 * IMetrics.TrackPlayed when the track's reporting ends, but only if it was marked
 * ShouldSendToServer. The usual order is LoadingSourceForPlayback, TrackLoading, TrackReady and
 * TrackStarted, then pauses, seeks and buffering, and finally TrackEnded, TrackSkipped or
 * TrackError. A single start time, cleared each time it is read, turns the gaps between stages
 * into sourceLoadTimeMs, connectTimeMs and prepareTimeMs. Most work is proxied to the main thread,
 * and a subclass supplies the timer whose ticks call NotifyEventTimerTick to mark the event for
 * sending after 2 s of play and to record a Time event after 30 s.
 */
using System;
using System.Linq;
using Hyena;
using Hyena.Json;
using Syroza.Data;
using Syroza.Util;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Reporting
{
    public abstract class PlaybackEventReporter
    {
        const string TAG = "PlaybackEventReporter";

        /// <summary>
        /// The default value means no stage is being timed; GetElapsedTimeAndReset then returns
        /// zero and callers skip the field.
        /// </summary>
        DateTime event_start_time;
        /// <summary>
        /// The starting point for measuring buffering, reset at each BufferingStarted status.
        /// </summary>
        DateTime buffering_start_time;
        bool buffering;
        /// <summary>
        /// Set by LoadingSourceForPlayback so that the next TrackLoading reports the elapsed time
        /// as sourceLoadTimeMs and then clears the flag.
        /// </summary>
        bool source_loading = false;
        readonly TimeSpan TIME_INITIAL_PLAY_EVENT = TimeSpan.FromSeconds (2);    // Valid play must be more than this amount
        readonly TimeSpan TIME_SECONDARY_PLAY_EVENT = TimeSpan.FromSeconds (30); // of play time for any play events to be sent.
        
        IMetrics metrics;
        TrackPlayEvent current_play_event;
        ISelbevioPlayerBackend player;
        
        protected PlaybackEventReporter (ISelbevioPlayerBackend player, IMetrics metrics = null)
        {
            Conditions.CheckNotNull (player, "player");
            this.player = player;
            // Uses Session.Metrics when no metrics object is passed in.
            this.metrics = metrics ?? Session.Metrics;
            player.StatusChanged += OnPlayerStatusChanged;
        }
        
        private bool IsCurrentEventValid ()
        {
            // The event is valid only when the player has a non-default current key and the open
            // event belongs to that same key; when it is not valid, the stage methods leave the
            // event unchanged.
            ObjectKey current_track_key = player.CurrentPlaybackKey.ObjectKey;
            
            bool valid = 
                   current_track_key != default (ObjectKey)
                && current_play_event != null 
                && current_play_event.TrackKey == current_track_key;

            if (!valid) {
                ObjectKey track_key = current_play_event != null 
                    ? current_play_event.TrackKey
                    : ObjectKey.Empty;

                Hyena.Log.Error (TAG, "IsCurrentEventValid returning false! Find out why!");
                Hyena.Log.Error (TAG, 
                    "currentTrack = {0}, current_play_event = {1}, current_play_event.TrackKey = {2}",
                    current_track_key, current_play_event, track_key);
            }
            
            return valid;
        }
        
        private void FinishCurrentTrackEvent ()
        {
            if (current_play_event != null) {
                // Events never marked, such as tracks stopped within the first 2 s, are dropped;
                // in both cases the reporter ends with no current event.
                if (current_play_event.ShouldSendToServer) {
                    metrics.TrackPlayed (current_play_event);
                } else {
                    Hyena.Log.Warning (TAG, "Dropping play event for {0}, since not marked for submission to server.", current_play_event.TrackKey);
                }
            }
            
            current_play_event = null;
        }
        
        public void LoadingSourceForPlayback ()
        {
            source_loading = true;
            StartTrackingElapsedTime ();
        }
        
        public void TrackLoading ()
        {
            ThreadAssist.ProxyToMain (delegate {
                // The previous track's event is finished first, so on a track change it is
                // submitted or dropped before the new one is created.
                FinishCurrentTrackEvent ();
                
                try {
                    var current_track_key = player.CurrentPlaybackKey.ObjectKey;
                    var current_source_key = player.CurrentSourceKey;
                    
                    TimeSpan elapsed_time;
                    
                    current_play_event = new TrackPlayEvent (current_track_key, EventType.Play) {
                        StreamType = player.StreamType,
                        IsStreamableOffline = player.IsOfflineStream
                    };
                    
                    // The time is read even when source_loading is false, so a leftover start time
                    // is never reported; e.g. LoadingSourceForPlayback at 0 ms and this call at
                    // 400 ms give sourceLoadTimeMs 400.
                    elapsed_time = GetElapsedTimeAndReset ();
                    if (source_loading) {
                        if (elapsed_time != default (TimeSpan)) {
                            current_play_event["sourceLoadTimeMs"] = (int)elapsed_time.TotalMilliseconds;
                        }
                        
                        source_loading = false;
                    }
                    
                    // A source key is recorded only when it is set and differs from the track
                    // itself.
                    if (current_source_key != default (ObjectKey) && current_source_key != current_track_key) {
                        current_play_event.SourceKey = current_source_key;
                    }
                } catch (Exception e) {
                    // If the failure comes before the new event is built, current_play_event stays
                    // null, so the later stages treat this track as invalid and skip it.
                    Log.Error (TAG, e, "Exception in TrackLoading");
                    Log.Wtf (TAG, "Problem setting up current track!");
                }

                // Restarts the clock for the connectTimeMs that TrackReady reports.
                StartTrackingElapsedTime ();
            });
        }
        
        public void TrackReady ()
        {
            ThreadAssist.ProxyToMain (delegate {
                if (IsCurrentEventValid ()) {
                    // Time since TrackLoading: loading at 0 ms and ready at 350 ms give
                    // connectTimeMs 350, and the clock restarts for prepareTimeMs.
                    TimeSpan elapsed_time = GetElapsedTimeAndReset ();
                    if (elapsed_time!= default (TimeSpan)) {
                        current_play_event["connectTimeMs"] = (int)elapsed_time.TotalMilliseconds;
                    }
                    
                    current_play_event.StreamType = player.StreamType;
                    if (player != null && player.StreamUri != null) {
                        current_play_event["streamURL"] = player.StreamUri.ToString ();
                    }                    
                    current_play_event.IsStreamableOffline = player.IsOfflineStream;
                    
                    StartTrackingElapsedTime ();
                    buffering_start_time = DateTime.Now;
                }
            });
        }
        
        public void TrackStarted ()
        {
            ThreadAssist.ProxyToMain (delegate {
                if (IsCurrentEventValid ()) {
                    // Time since TrackReady: ready at 350 ms and started at 1200 ms give
                    // prepareTimeMs 850. The clock is not restarted after this.
                    TimeSpan elapsed_time = GetElapsedTimeAndReset ();
                    if (elapsed_time != default (TimeSpan)) {
                        current_play_event["prepareTimeMs"] = (int)elapsed_time.TotalMilliseconds;
                    }
                    
                    // A URL already captured by TrackReady is kept as it is.
                    if (!current_play_event.ContainsKey ("streamURL") && player != null && player.StreamUri != null) {
                        current_play_event["streamURL"] = player.StreamUri.ToString ();
                    }
    
                    // From here the timer ticks decide when the event is worth sending.
                    StartEventTimer ();
                }
            });
        }
    
        public void TrackEnded ()
        {
            ThreadAssist.ProxyToMain (delegate {
                if (IsCurrentEventValid ()) {
                    current_play_event.AddEvent (new PlayEvent (EventType.Finish));
                }
                
                StopEventTimer ();
                // This code already runs on the main thread, so the final tick runs at once and
                // can mark the event from the end position before it is finished, e.g. a track
                // ending at 2.3 s after a last periodic tick at 1.9 s.
                NotifyEventTimerTick ();
                FinishCurrentTrackEvent ();
            });
        }
        
        public void TrackSkipped ()
        {
            ThreadAssist.ProxyToMain (delegate {
                if (current_play_event != null && IsCurrentEventValid ()) {
                    current_play_event.AddEvent (new PlayEvent (EventType.Skip, player.Position));
                    
                    // Time since the clock last started: since TrackLoading if TrackReady has not
                    // run, since TrackReady before TrackStarted, and zero after TrackStarted,
                    // which clears the clock without restarting it.
                    var skip_time = GetElapsedTimeAndReset ();
                    
                    // A skip more than 2 s into a timed stage still gets the event sent: skipping
                    // 3000 ms after TrackLoading with no TrackReady stores connectTimeMs 3000, and
                    // the same wait after TrackReady stores prepareTimeMs 3000.
                    if (!current_play_event.ShouldSendToServer &&
                        skip_time != default (TimeSpan) && 
                        skip_time.TotalMilliseconds > TIME_INITIAL_PLAY_EVENT.TotalMilliseconds) {
                        if (!current_play_event.ContainsKey ("connectTimeMs")) {
                            current_play_event["connectTimeMs"] = (int)skip_time.TotalMilliseconds;
                        } else {
                            current_play_event["prepareTimeMs"] = (int)skip_time.TotalMilliseconds;
                        }
                        current_play_event.ShouldSendToServer = true;
                    }
                }
                
                FinishCurrentTrackEvent ();
            });
        }
        
        public void TrackPaused ()
        {
            SetPaused (true, player.Position);
        }
        
        public void TrackResumed ()
        {
            SetPaused (false, player.Position);
        }

        public void TrackSeek (TimeSpan newPosition)
        {
            // This records a Pause at the old position followed by a Resume at the new one.
            SetPaused (true, player.Position);
            SetPaused (false, newPosition);
        }
        
        public void TrackError (string type, string message)
        {
            ThreadAssist.ProxyToMain (delegate {
                // An error always marks the event for sending, whatever the play time, and closes
                // it at once; with no open event the call does nothing.
                if (current_play_event != null) {
                    PlayEvent playEvent = new PlayEvent (EventType.Error);
                    playEvent["errorType"] = type;
                    playEvent["errorMessage"] = message;
                    current_play_event.AddEvent (playEvent);
                    current_play_event.ShouldSendToServer = true;
                    FinishCurrentTrackEvent ();
                }
            });
        }
        
        private TimeSpan GetElapsedTimeAndReset ()
        {
            TimeSpan time = default (TimeSpan);
            // Returns zero when no start time is recorded and always clears it, so each stage
            // duration is reported at most once.
            if (event_start_time != default (DateTime)) {
                time = DateTime.Now - event_start_time;
            }
            event_start_time = default (DateTime);
            return time;
        }
        
        private void StartTrackingElapsedTime ()
        {
            event_start_time = DateTime.Now;
        }
        
        private void SetPaused (bool paused, TimeSpan time)
        {
            if (current_play_event == null) return;
            
            // A repeated pause or resume is logged and ignored, so no duplicate sub-event is
            // added.
            if (current_play_event.Paused == paused) {
                Log.Warning (TAG, "SetPaused: should not have been called; waiting for TrackPaused/Resumed out of sequence");
                return;
            }
            
            // This is set at once on the caller's thread rather than in the proxied delegate, so
            // the second SetPaused call in TrackSeek already sees the state left by the first.
            current_play_event.Paused = paused;
            ThreadAssist.ProxyToMain (delegate {
                if (IsCurrentEventValid ()) {
                    if (paused) {
                        current_play_event.AddEvent (new PlayEvent (EventType.Pause, time));              
                    } else {
                        current_play_event.AddEvent (new PlayEvent (EventType.Resume, time));
                    }
                }
            });
        }
        
        private void OnPlayerStatusChanged (object sender, object args)
        {
            ThreadAssist.ProxyToMain (delegate {
                if (current_play_event == null) {
                    return;
                }
                
                if (IsCurrentEventValid ()) {
                    // Buffering counts from BufferingStarted and ends at BufferingStopped directly
                    // after it or at Playing directly after BufferingStopped; clearing the flag
                    // stops the second path from adding another event, so BufferingStarted,
                    // BufferingStopped, Playing gives one Buffering event, added at
                    // BufferingStopped.
                    if (player.CurrentStatus == PlayerStatus.BufferingStarted) {
                        buffering_start_time = DateTime.Now;
                        buffering = true;
                    } else {
                        if (buffering &&
                            ((player.CurrentStatus == PlayerStatus.BufferingStopped && 
                              player.PreviousStatus == PlayerStatus.BufferingStarted) ||
                             ((player.CurrentStatus == PlayerStatus.Playing && 
                              player.PreviousStatus == PlayerStatus.BufferingStopped)))) {
                            buffering = false;
                            TimeSpan elapsed_time = DateTime.Now - buffering_start_time;
                            // A zero or negative duration adds no event.
                            if (elapsed_time.TotalMilliseconds > 0) {
                                var buffering_event = new PlayEvent (EventType.Buffering, player.Position);
                                buffering_event["timeMs"] = (int)elapsed_time.TotalMilliseconds;
                                current_play_event.AddEvent (buffering_event);
                            }
                        }
                    }
                }
            });
        }
        
        protected void NotifyEventTimerTick ()
        {
            // Timer ticks may arrive off the main thread, so the call is posted to the main thread
            // again and the rest of this method runs there.
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain (delegate {
                    NotifyEventTimerTick ();
                });
                return;
            }
            
            Track current_track = player.CurrentTrack;
            TimeSpan current_position = player.Position;
            
            if (current_track == null) {
                return;
            }
            
            // With no open event the timer is stopped only when the position is past 30 s; earlier
            // ticks only log.
            if (current_play_event == null) {
                Hyena.Log.Warning (TAG, "NotifyEventTimerTick called with current_play_event==null");
                if (current_position > TIME_SECONDARY_PLAY_EVENT) {
                    Hyena.Log.Wtf (TAG, "30s EVENT REPORTING BROKEN? NotifyEventTimerTick called at unexpected time with position > 30s.");
                    StopEventTimer ();
                }
                return;
            }
            
            // When the player's track no longer matches, the stale event is closed, and it is
            // submitted only if it was already marked.
            if (current_track.ObjectKey != current_play_event.TrackKey) {
                Hyena.Log.Error (TAG, "NotifyEventTimerTick called expecting {0} but found {1}", current_play_event.TrackKey, current_track.ObjectKey);
                Hyena.Log.Wtf (TAG, "NotifyEventTimerTick called with wrong key");
                FinishCurrentTrackEvent ();
                return;
            }
            
            // Because of the else-if, one tick either marks the event for sending or records the
            // 30 s Time event; a first tick at 45 s only marks it, and the next tick adds Time.
            if (!current_play_event.ShouldSendToServer && current_position > TIME_INITIAL_PLAY_EVENT) {
                current_play_event.ShouldSendToServer = true;
            } else if (!current_play_event.PlayedPastSignificantTime && current_position > TIME_SECONDARY_PLAY_EVENT) {
                current_play_event.PlayedPastSignificantTime = true;
                current_play_event.AddEvent (new PlayEvent (EventType.Time, TIME_SECONDARY_PLAY_EVENT));
            }
            
            // The timer is no longer needed once the player has stopped or both marks are set.
            if (player.CurrentStatus == PlayerStatus.Stopped || 
                (current_play_event.ShouldSendToServer && current_play_event.PlayedPastSignificantTime)) {
                StopEventTimer ();
            }
        }

        /// <summary>
        /// TrackStarted calls this; PlaybackEventPositionReporter responds by running a 0.5 s timer
        /// whose ticks call NotifyEventTimerTick.
        /// </summary>
        protected abstract void StartEventTimer ();

        protected abstract void StopEventTimer ();       
    }
}
