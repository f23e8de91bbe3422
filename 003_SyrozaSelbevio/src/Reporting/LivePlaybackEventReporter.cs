/*
 * Reports live radio listening to the web service as small JSON events, each sent alone in a
 * one-element array with no result callback. StartLiveSession records the stream and asks the
 * server for a session; a successful reply with a "sessionId" stores that id and enables a ping
 * timer that fires every 240000 ms (four minutes). Every event carries "_meta" with its name, the
 * stored session id and the stream's key, so the send methods rely on StartLiveSession having set
 * current_source. Stopping playback disables the pings and remembers whether they were running,
 * and ResumeLiveSession turns them back on.
 */
using Hyena;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;

namespace Syroza.Selbevio.Reporting
{
	public class LivePlaybackEventReporter
	{
	    const string TAG = "LivePlaybackEventReporter";

		private const int SessionPingTimerInterval = 240000;

		private System.Timers.Timer session_timer;

		/// <summary>
		/// Created on first use, disabled, with Elapsed wired to the ping handler; later reads
		/// return that same timer.
		/// </summary>
		private System.Timers.Timer SessionTimer  {
			get {
				if (session_timer == null) {
					session_timer = new System.Timers.Timer ();
					session_timer.Interval = SessionPingTimerInterval;
					session_timer.Enabled = false;
					session_timer.Elapsed += SendLiveStationListenPingEvent;
				}
				return session_timer;
			}
		}

		private string session_id;
		private LiveRadioStream current_source;
		// Whether pings were running when playback was stopped, so a resume starts them again.
		private bool ping_on_resume;

		public LivePlaybackEventReporter ()
		{
		}
	            
		public void StartLiveSession (LiveRadioStream source)
		{
            current_source = source;
	        // Pings and the resume memory from an earlier session are cleared, so nothing pings
	        // until this session's reply enables the timer.
	        SessionTimer.Enabled = false;
	        ping_on_resume = false;

            SelbevioResultCallback<JsonObject> loggerCallback = (response) => 
            {
                if (response != null && response.Success == true)
				{
                    JsonObject json_obj = response.Result;
                    if (json_obj["sessionId"] != null)
                    {
					    session_id = json_obj["sessionId"] as string;
					    // This is the point where pings start for the session, and it is reached
					    // only after the server has returned an id.
					    SessionTimer.Enabled = true;
				    }
                }	                
            };

            SelbevioServices.WebService.SendStartLiveSession(loggerCallback, source);	                
	    }

		public void SendLiveStationListenTrackEvent (Track track)
		{
            const string EVENT_NAME = "LiveStationListenTrack";
            JsonObject liveEvent = CreateEventObject (EVENT_NAME);
			// Only this overload sends "trackKey"; the overload that takes names alone leaves it
			// out.
			liveEvent["trackKey"] = track.ObjectKey.ToString ();
			liveEvent["trackName"] = track.Name;
			liveEvent["artistName"] = track.ArtistName;
			PublishLiveEvent (liveEvent);
		}
        
        public void SendLiveStationListenTrackEvent (string artistName, string trackName)
        {
            const string EVENT_NAME = "LiveStationListenTrack";
            JsonObject liveEvent = CreateEventObject (EVENT_NAME);
            liveEvent["trackName"] = trackName;
            liveEvent["artistName"] = artistName;
            PublishLiveEvent (liveEvent);
        }

		public void SendLiveStationListenAdEvent ()
		{
            const string EVENT_NAME = "LiveStationListenAd";
            JsonObject liveEvent = CreateEventObject (EVENT_NAME);
            PublishLiveEvent (liveEvent);
		}

		public void SendLiveStationListenPingEvent (object sender, System.Timers.ElapsedEventArgs e)
		{
            // If no reply has supplied an id yet, a timer tick sends nothing.
            if (session_id == null)
            {
                return;
            }
            
            const string EVENT_NAME = "LiveStationListenPing";
            JsonObject liveEvent = CreateEventObject (EVENT_NAME);
            PublishLiveEvent (liveEvent);
		}

		/// <summary>
		/// This disables the session timer, so pings stop until playback resumes or the next
		/// StartLiveSession.
		/// </summary>
		public void SendLiveStationListenStopEvent ()
		{
            // The OR-assign keeps the memory across repeated stops: a first stop with pings on
            // sets the flag, a second stop finds the timer already off and leaves it true, and a
            // later resume still restarts pings.
            ping_on_resume |= SessionTimer.Enabled;
            SessionTimer.Enabled = false;
            const string EVENT_NAME = "LiveStationListenStop";
            JsonObject liveEvent = CreateEventObject (EVENT_NAME);
            PublishLiveEvent (liveEvent);
		}
        
		/// <summary>
		/// Playback resumed: pings stopped by SendLiveStationListenStopEvent start again.
		/// </summary>
		public void ResumeLiveSession ()
		{
			if (ping_on_resume) {
				ping_on_resume = false;
				SessionTimer.Enabled = true;
			}
		}

        private JsonObject CreateEventObject (string eventName)
        {
            JsonObject liveEvent = new JsonObject ();
            
            var meta = new JsonObject();
			meta["name"] = eventName;
			
            liveEvent["_meta"] = meta;
            liveEvent["sessionId"] = session_id;

            liveEvent["key"] = current_source.ObjectKey.ToString();
            
            return liveEvent;
        }
        
        private void PublishLiveEvent (JsonObject liveEvent)
        {
            JsonArray events = new JsonArray ();
            events.Add(liveEvent);
            SelbevioServices.WebService.SendReportingEventsToPublishEvents (events, null);
        }

	}
}
