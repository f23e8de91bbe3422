/*
 * Runs a live radio station as a player backend, and subclasses supply the platform playback
 * through the abstract Load(Source). Load(ObjectKey) asks the web service for the station's stream
 * details. Its callback stores the station in current_live_stream, registers the station with the
 * shared player state manager and starts subclass playback and the live reporting session. Cue
 * points then either look up the announced track, falling back to an "unknown" state showing the
 * station, or raise ad notifications, and ad_playing records whether an ad has begun. Status
 * changes and errors reach the frontend as messages on the session bus.
 */
using System;
using System.Collections.Generic;

using Hyena;
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Reporting;
using Syroza.Selbevio.Util;

using Source = Syroza.Selbevio.Data.Source;

namespace Syroza.Selbevio.Player {

	public abstract class SelbevioLiveBackendPlayerBase : SelbevioPlayerBackend, ISelbevioPlayerBackend
	{
		public const string TAG = "SelbevioLivePlayerBase";
		protected readonly System.Drawing.Size[] adAcceptableSizes = new System.Drawing.Size[] { new System.Drawing.Size (300, 250) };
		protected const string TRITON_APP_ID = "Selbevio";
		protected const string TRITON_BROADCASTER_ID = "Cumulus";

		/// <summary>
		/// IsControllingLiveBackend is set to true before a load and before resuming with Play.
		/// </summary>
		BackendPlaybackControlProxy playback_control_proxy = BackendPlaybackControlProxy.Instance;
		LiveRadioStream current_live_stream;
		/// <summary>
		/// Set by NotifyAdBegan and cleared by NotifyAdEnded and SuspendPlayback. A new ad cue
		/// sends the "began" notice only while this is false, and track cues, unknown states and
		/// suspends send "ended" only while it is true.
		/// </summary>
		bool ad_playing;
		LivePlaybackEventReporter reporter;

		#region Player Overrides

		/// <summary>
		/// Subclasses start platform playback of the resolved station here. The details callback
		/// calls it only when a player state manager exists.
		/// </summary>
		public abstract void Load(Source liveStreamSource);

		#endregion

		public SelbevioLiveBackendPlayerBase() : base()
		{
			reporter = new LivePlaybackEventReporter ();
			Session.ConnectionStatusChanged += OnConnectionStatusChanged;
		}

		protected LivePlaybackEventReporter LiveEventReporter {
			get { return reporter; }
		}

		/// <summary>
		/// Takes control, stops any current playback, then resolves the key asynchronously;
		/// everything after the request happens in the callback.
		/// </summary>
		public void Load (ObjectKey liveStreamKey)
		{
			playback_control_proxy.IsControllingLiveBackend = true;
			BecomeMaster (true);   // We can't guarantee this will be successful, but we will invalidate our status.

			if (IsPlaying) {
				Stop ();
			}

			// This object only carries the key into GetLiveStreamingDetails.
			LiveRadioStream stream = new LiveRadioStream (liveStreamKey);
			SelbevioResultCallback<ListModel<LiveRadioStream>> callback;
			callback = new SelbevioResultCallback<ListModel<LiveRadioStream>> ((SelbevioResult<ListModel<LiveRadioStream>> response) => {
				// Only the first returned station is used; a null or empty result is reported as
				// LiveStreamFailed.
				if (response.Result != null && response.Result.Count > 0) {
					LiveRadioStream live = response.Result [0];
					// no call sign means the station is unavailable for the user's locale
					if (live.CallSign == null) {
						LiveStreamConnectionError(TrackPlaybackInfoError.LiveStreamGeoblocked);
						return;
					}

					if (live == null) {
						return;
					}

					// Must be set before the next two calls, since both read it and
					// NotifyUnknownStreamState does nothing while it is null.
					current_live_stream = live;
					RegisterSelbevioTrack(null);
					NotifyUnknownStreamState(live.Market, live.Name, live.IconUri);
					if (SelbevioPlayerBackend.player_state_manager != null) {
						// Notify the reporter
						Session.Metrics.SendSegmentEvent(SegmentIOEventType.Play, new Dictionary<string, object>(){
							{"objectKey", live.ObjectKey.ToString()},
							{"objectName", live.Name},
							{"objectTypeName", live.GetType().Name}
						});

						Load(live);
						LiveEventReporter.StartLiveSession(live);
					}
				}
				else {
					LiveStreamConnectionError(TrackPlaybackInfoError.LiveStreamFailed);
				}
			});

			GetLiveStreamingDetails (stream, callback);
		}

		/// <summary>
		/// handles client cleanup in the event the live stream connection fails
		/// </summary>
		/// <param name="errorType">
		/// The error type which dictates the accompanying user message.  For example a live stream which is geoblocked
		/// will return LiveStreamGeoblocked which will prompt the associated geoblocked messaging
		/// </param>
		public virtual void LiveStreamConnectionError(TrackPlaybackInfoError errorType)
		{
			// The stop status goes out first, then the error message, whose errorType decides what
			// the user sees.
			SetLivePlayerStatus (PlayerStatus.Stopped);
			Session.MessageBus.Send (new TrackPlaybackErrorMessage (TAG){
				PlaybackInfoError = errorType
			});
		}

		protected override void Dispose (bool disposing)
		{
			// Detaches both handlers so bus and connection events stop reaching a disposed player.
			Session.MessageBus.MessagesAvailable -= OnFrontendMessagesAvailable;
			Session.ConnectionStatusChanged -= OnConnectionStatusChanged;
			base.Dispose (disposing);
		}

		protected void GetLiveStreamingDetails (Source source, SelbevioResultCallback<ListModel<LiveRadioStream>> callback)
		{
			// The request carries exactly one key to the "streamDetails" endpoint, and the reply
			// comes back as a list.
			List<ObjectKey> keys = new List<ObjectKey> (1);
			keys.Add (source.ObjectKey);
			SelbevioServices.WebService.Get<LiveRadioStream> (keys, "streamDetails", callback);
		}

		/// <summary>
		/// A track cue ends a running ad before the lookup. An ad cue only alerts. Any other cue
		/// type ends the ad without checking ad_playing.
		/// </summary>
		public void CuePointReceived (LiveStreamCue livetrack)
		{
			if (livetrack.CueType == LiveStreamCueType.Track) {
				if (ad_playing) {
					NotifyAdEnded ();
				}

				MatchSelbevioSource (livetrack);
			} else if (livetrack.CueType == LiveStreamCueType.Ad) {
				AlertNewAd (livetrack);
			} else {
				NotifyAdEnded ();
				Log.Info (TAG, "Unknown cue type encountered: {0}", livetrack.CueType.ToString ());
			}
		}

		private void MatchSelbevioSource (LiveStreamCue livetrack)
		{
			// A match registers the track. No match keeps the station icon with the cue's artist
			// and title, and still sends a listen event from the cue's text.
			SelbevioResultCallback<Track> callback = new SelbevioResultCallback<Track>((SelbevioResult<Track> response) => {
				if (response.Result != null) {
					Track track = response.Result;
					RegisterSelbevioTrack (track);
				} else {
					NotifyUnknownStreamState (livetrack.Artist, livetrack.Track, current_live_stream.IconUri);

					// We got a track from Triton, but it didn't map to a Track within our system.
					// Just send a stub submission with what we know from Triton.
					LiveEventReporter.SendLiveStationListenTrackEvent (livetrack.Artist, livetrack.Track);
				}
			});

			SelbevioServices.WebService.GetTrackFromMetadata (livetrack.Artist, livetrack.Track, callback);
		}

		private void RegisterSelbevioTrack (Track track)
		{
			// For a null track, or before any station is set, the list stays empty, so the current
			// source is the station alone with no track.
			List<PlaybackKey> tracks = new List<PlaybackKey> ();
			if (track != null && current_live_stream != null) {
				// The key pairs the track with the station it was heard on.
				PlaybackKey key = new PlaybackKey (track.ObjectKey, current_live_stream.ObjectKey, 0, true);
				tracks.Insert (0, key);
				LiveEventReporter.SendLiveStationListenTrackEvent (track);
			}

			// The state is saved with a no-op completion, then cast to a JsonObject and broadcast
			// so frontends see the new source.
			SelbevioPlayerBackend.player_state_manager.SetCurrentSource (current_live_stream, tracks, false);
			SelbevioPlayerBackend.player_state_manager.CanSave = true;
			SelbevioPlayerBackend.player_state_manager.ScheduleSaveState (success => {});

			Session.MessageBus.Send (
				new PlayerStateDataChangedMessage(TAG) {
					PlayerState = (JsonObject)(SelbevioPlayerBackend.player_state_manager)
				}
			);
		}

		protected void AlertNewAd (LiveStreamCue cue)
		{
			// The ad has an empty key; its VAST URL becomes the iframe resource and the ad image
			// becomes its icon.
			var aDRequest = new Ad (Syroza.Data.ObjectKey.Empty){
				IFrameResource = cue.VastUrl,
				IconUriString = cue.VastAdImageUrl
			};

			// Consecutive ad cues send "began" only once; later ones just swap the current ad.
			// Every ad cue sends a listen ad event.
			if (!ad_playing) {
				NotifyAdChanged (aDRequest);
				NotifyAdBegan ();
			} else {
				NotifyAdChanged (aDRequest);
			}
			LiveEventReporter.SendLiveStationListenAdEvent ();
		}

		protected virtual void NotifyAdBegan ()
		{
			ad_playing = true;

			Session.MessageBus.Send (new AdPlayerAdStartedMessage (TAG));
			Session.MessageBus.Send (new AdPlayerStatusMessage (TAG){
				IsAdPlaying = true,
				IsPlaying = true
			});
		}

		protected virtual void NotifyAdEnded ()
		{
			ad_playing = false;
			Session.MessageBus.Send (new AdPlayerAdFinishedMessage (TAG));
		}

		protected virtual void NotifyAdChanged (Ad ad)
		{
			Session.MessageBus.Send (new AdPlayerAdChangedMessage (TAG){ CurrentAd = ad });
		}

		/// <summary>
		/// Paused and stopped share SuspendPlayback. Only playing resumes the live reporting
		/// session.
		/// </summary>
		public void SetIsPlaying ()
		{
			OnStatusChanged (PlayerStatus.Playing);
			SendActivePlayer ();
			LiveEventReporter.ResumeLiveSession ();
		}

		public void SetIsPaused ()  // players interface level calls these directly
		{
			OnStatusChanged (PlayerStatus.Paused);
			SuspendPlayback ();
		}

		public void SetIsStopped ()
		{
			OnStatusChanged (PlayerStatus.Stopped);
			SuspendPlayback ();
		}

		private void SuspendPlayback ()
		{
			// Reports the new status, records a listen stop and ends any running ad.
			SendActivePlayer ();
			LiveEventReporter.SendLiveStationListenStopEvent ();
			if (ad_playing) {
				NotifyAdEnded ();
			}
			ad_playing = false;
		}

		protected void SetIsContacting ()
		{
			OnStatusChanged (PlayerStatus.Contacting);
			SendActivePlayer ();
		}

		/// <summary>
		/// If either name is blank, both are replaced. For example, artistName "" with trackName
		/// "Song" shows the station's Market and Name. The registered track is then cleared.
		/// </summary>
		public void NotifyUnknownStreamState (string artistName = "", string trackName = "", Uri icon = null)
		{
			if (current_live_stream == null) {
				return;
			}

			if (icon == null) {
				icon = current_live_stream.IconUri;
			}

			if (string.IsNullOrWhiteSpace (artistName) || string.IsNullOrWhiteSpace (trackName)) {
				artistName = current_live_stream.Market;
				trackName = current_live_stream.Name;
			}

			if (ad_playing) {
				NotifyAdEnded ();
			}

			Session.MessageBus.Send (new LiveStreamStateUnknownMessage (TAG) {
				SourceKey = current_live_stream.ObjectKey,
				ArtistName = artistName,
				TrackName = trackName,
				Icon = icon
			});
			RegisterSelbevioTrack (null);
		}

		protected override void OnFrontendMessagesAvailable (object sender, MessagesAvailableEventArgs args)
		{
			foreach (var message in args.Messages) {
				// Messages this player sent itself are skipped, so it never reacts to its own
				// broadcasts.
				if (message.Sender != TAG) {
					if (message is LiveStreamPlayerCommandMessage) {
						ProcessCommandMessage ((LiveStreamPlayerCommandMessage)message);
					} else if (message is LivePlayerLoadStreamMessage) {
						ObjectKey sourceKey = ((LivePlayerLoadStreamMessage)message).SourceKey;
						Load (sourceKey);
					} else if (message is SourceLoadRequestMessage) {
						// Another source being loaded stops the live stream only while it is
						// playing.
						if (CurrentStatus == PlayerStatus.Playing) {
							Stop ();
						}
					} else if (message is MasterPlayerChangedMessage) {
						MasterPlayerChangedMessage masterMessage = message as MasterPlayerChangedMessage;
						// Losing master status stops playback and resets the status to
						// Uninitialized.
						if (masterMessage.MasterStatus != MasterStatus.Me) {
							if (CurrentStatus == PlayerStatus.Playing) {
								Stop ();
							}
							OnStatusChanged (PlayerStatus.Uninitialized);
						}
					}
				}
			}
		}

		private void ProcessCommandMessage (LiveStreamPlayerCommandMessage message)
		{
			switch (message.Command) {
			case PlayerCommand.Pause:
				// Pause acts only while playing.
				if (CurrentStatus == PlayerStatus.Playing) {
					Pause ();
				}
				break;
			case PlayerCommand.Play:
			// Play without service access reports LiveStreamFailed instead of trying to resume.
			if (!Session.IsSelbevioServiceAccessible) {
                        /* Can not resume playing if base live stream is non-existant.
                         * if the network is unavailable take this opportunity to throw the live stream error.
                        */
						LiveStreamConnectionError(TrackPlaybackInfoError.LiveStreamFailed);
						return;
					}

					// A status other than Playing or Unknown resumes with Play. Playing or Unknown
					// reloads the current source by its key.
					if (CurrentStatus != PlayerStatus.Playing && CurrentStatus != PlayerStatus.Unknown) {
						playback_control_proxy.IsControllingLiveBackend = true;
						Play ();
					} else {
						Load (CurrentSource.ObjectKey);
					}
					break;
				default:
					Hyena.Log.Info (TAG, "Sent unhandled command type: {0}", message.Command);
					break;
			}
		}

		protected override void SendActivePlayer ()
		{
			// The live status message goes out before the base class's active-player message.
			LivePlayerStatusMessage message = new LivePlayerStatusMessage (TAG) {
				CurrentStatus = CurrentStatus
			};

			Session.MessageBus.Send (message);
			base.SendActivePlayer ();
		}

		private void OnConnectionStatusChanged (object sender, ConnectionStatusArgs args)
		{
			// IsPlaying also counts buffering and contacting, so losing the connection in those
			// states reports failure and stops too.
			if (!Session.IsSelbevioServiceAccessible && CurrentStatus.IsPlaying ()) {
				LiveStreamConnectionError(TrackPlaybackInfoError.LiveStreamFailed);
				Stop ();
			}
		}

		// This could be used for a functionality in the future. Do nothing for now.
		protected override void OnStreamError (AudioStream stream, TrackPlaybackInfoError error, Exception exception)
		{
		}

		public void SetLivePlayerStatus (PlayerStatus status)
		{
			OnStatusChanged (status);
			SendActivePlayer ();
		}

		/// <summary>
		/// Live streams report no pause or seek support. The members below return fixed values or
		/// do nothing.
		/// </summary>
		public override bool CanPause
		{
			get {
				return false;
			}
		}

		public override bool CanSeek
		{
			get {
				return false;
			}
		}

		public override void SeekTo (int msec)
		{
		}

		public override double Volume
		{
			get {
				return 0.0;
			}

			set {
			}
		}
		public override TimeSpan Position
		{
			get {
				return new TimeSpan (0);
			}
		}

		protected override void ResetPlatformPlayer ()
		{
		}
		/// <summary>
		/// Returns no reporter; live events go through LiveEventReporter instead.
		/// </summary>
		protected override PlaybackEventReporter EventReporter
		{
			get {
				return null;
			}
		}

		protected override bool PrebufferNextTrack
		{
			get {
				return false;
			}
		}

		protected override void LoadStreamForPlayback ()
		{
		}

		public override void TransitionTrack (bool manual)
		{
		}

		protected override void SendLiveFrontendStopped ()
		{
			// Sends Stopped to the frontend before the status itself changes, rather than the
			// current status that SendActivePlayer reports.
			LivePlayerStatusMessage message = new LivePlayerStatusMessage (TAG) {
				CurrentStatus = PlayerStatus.Stopped
			};

			Session.MessageBus.Send (message);
			OnStatusChanged (PlayerStatus.Stopped);
		}

		protected override void SendFrontendPlaying ()
		{
		}
	}
}
