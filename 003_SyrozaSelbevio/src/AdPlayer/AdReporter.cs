/*
 * Builds one TrackPlayEvent per ad from playback notifications and passes each closed event to
 * session metrics. All work is queued to the main thread through ThreadAssist.ProxyToMain, so
 * current_play_event and last_event are touched only there. An event opens on the first status
 * change with an ad, gathers pause, resume and error entries, and closes when the ad changes or
 * ads finish.
 */
using System;

using Hyena;
using Hyena.Json;

using Syroza;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Reporting;

namespace Syroza.Selbevio.AdPlayer
{
    public class AdReporter
    {
        const string TAG = "AdReporter";

        TrackPlayEvent current_play_event;
        /// <summary>
        /// Lets a Resume be recorded only right after a Pause.
        /// </summary>
        EventType last_event;

        public AdReporter()
        {
        }

        /// <summary>
        /// Example: playing opens the event with Play, pausing adds Pause, and playing again adds
        /// Resume. A further playing status without a pause in between is dropped.
        /// </summary>
        public void HandleStatusChanged(Ad currentAd, bool isPlaying, TimeSpan position)
        {
            ThreadAssist.ProxyToMain(() => {
                if (current_play_event != null)
                {
                    // Allow user to pause/resume rapidly!
                    var type = isPlaying ? EventType.Resume : EventType.Pause;
                    if (type == EventType.Resume && last_event != EventType.Pause)
                    {
                        return;
                    }

                    current_play_event.AddEvent(new PlayEvent(last_event = type, position));
                }
                else if (currentAd != null)
                {
                    last_event = EventType.Play;
                    current_play_event = new TrackPlayEvent (currentAd, last_event);
                }
            });
        }

        /// <summary>
        /// Without an open event the error is only logged, not recorded.
        /// </summary>
        public void HandleAdFailed(String type, String message)
        {
            ThreadAssist.ProxyToMain(() => {
                if (current_play_event != null)
                {
                    var e = new PlayEvent(EventType.Error);
                    e["errorType"] = type;
                    e["errorMessage"] = message;
                    current_play_event.AddEvent(e);
                }
                else
                {
                    Log.Wtf(TAG, "HandleAdFailed called with {0}, {1}, but no current event!", type, message);
                }
            });
        }

        /// <summary>
        /// The event is closed here, and the next status change opens one for the new ad.
        /// </summary>
        public void HandleAdChanged()
        {
            HandleAdsFinished();
        }

        public void HandleAdsFinished()
        {
            ThreadAssist.ProxyToMain(() => {
                if (current_play_event != null)
                {
                    // A copy is taken and the field cleared before Finish is added and the copy
                    // sent, so later notifications start a fresh event.
                    var saved_event = current_play_event.CreateCopy();
                    current_play_event = null;

                    saved_event.AddEvent(new PlayEvent(EventType.Finish));
                    Session.Metrics.TrackPlayed(saved_event);
                }
            });
        }
    }
}
