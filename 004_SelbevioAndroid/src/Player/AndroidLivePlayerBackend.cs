/*
 * Wraps an Android Triton player session as a live-stream backend: transport calls (Play, Pause,
 * Stop, Load) go to the session first, and then the matching player status is recorded in the base
 * class. Each status change also goes to the remote-control helper, which tracks status and drops
 * audio focus and media-button registration once the player is uninitialized. Ad start and end
 * notifications from the base class are raised again as LiveAdPlayerStatusChanged events. Stream
 * connection errors are raised again as PlaybackError messages. Load builds the session's bundle
 * from the live stream source and the current user's profile before starting playback.
 */
using System;

using Android.Content;
using Android.OS;

using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Player {
	public class AndroidLivePlayerBackend : SelbevioLiveBackendPlayerBase {
		private const string TAG = "AndroidLivePlayerBackend";
		/// <summary>
		/// Created in the constructor and never reassigned here; the null checks in the transport
		/// methods guard against it being absent.
		/// </summary>
		private AndroidTritonPlayerSession triton_session;

		public AndroidLivePlayerBackend (Context context, ComponentName remoteControlReceiver) {
			RemoteControls = new RemoteControlHelper (context, remoteControlReceiver);
			// The remote-control helper is assigned before the session is created, so it already
			// exists when the session starts reporting.
			triton_session = new AndroidTritonPlayerSession (context, this, adAcceptableSizes);
		}

		public event EventHandler<LiveAdPlayerEventArgs> LiveAdPlayerStatusChanged;
		public event Action<ErrorMessage> PlaybackError;

		public RemoteControlHelper RemoteControls { get; private set; }

		/// <summary>
		/// Without a session this returns early and records no status change; otherwise audio focus
		/// is requested before playback starts.
		/// </summary>
		public override void Play () {
			if (null == triton_session) return;
			RemoteControls.RequestFocus ();
			triton_session.Play ();

			base.SetIsPlaying ();
		}

		public override void Pause () {
			if (null != triton_session) {
				triton_session.Pause ();
				base.SetIsPaused ();
			}
		}

		/// <summary>
		/// Stop pauses the session just as Pause does; the two differ only in the status recorded
		/// in the base class.
		/// </summary>
		public override void Stop () {
			if (null != triton_session) {
				triton_session.Pause ();
				base.SetIsStopped ();
			}
		}
		/// <summary>
		/// The status becomes Contacting, and focus and media buttons are claimed, before the
		/// source is checked. A source that is not a LiveRadioStream gives a null bundle, so the
		/// method returns with the status left at Contacting.
		/// </summary>
		public override void Load (Source liveStreamSource) {
			base.SetIsContacting ();
			
			RemoteControls.RequestFocus ();
			RemoteControls.RegisterMediaButtons (true, true);

			var bundle = ConvertLiveStreamSourceToBundle (liveStreamSource as LiveRadioStream);
			if (null == bundle) return;
			triton_session.LoadFromBundle (bundle);
			triton_session.Play ();

			Play ();
		}

		protected override void NotifyAdChanged (Ad ad) {
			base.NotifyAdChanged (ad);
			OnAdPlayerStatusChanged (ad, true);
		}

		protected override void NotifyAdEnded () {
			base.NotifyAdEnded ();
			OnAdPlayerStatusChanged (null, false);
		}

		/// <summary>
		/// The handler is copied to a local first, so a subscriber removed between the null check
		/// and the call cannot cause a null invocation.
		/// </summary>
		private void OnAdPlayerStatusChanged (Ad ad, bool isPlaying) {
			var handler = LiveAdPlayerStatusChanged;
			if (null != handler) {
				handler (this, new LiveAdPlayerEventArgs (ad, isPlaying));
			}
		}

		/// <summary>
		/// The base class handles the error first; the error message is only built when
		/// PlaybackError has subscribers, and it is tagged with TAG.
		/// </summary>
		public override void LiveStreamConnectionError (TrackPlaybackInfoError errorType) {
			base.LiveStreamConnectionError (errorType);
			if (null != PlaybackError) {
				var error_message = new TrackPlaybackErrorMessage (TAG) { PlaybackInfoError = errorType };
				PlaybackError (error_message);
			}
		}

		/// <summary>
		/// Remote controls are updated before the base class sees the new status; Uninitialized
		/// also releases focus and unregisters media buttons.
		/// </summary>
		protected override void OnStatusChanged (PlayerStatus newStatus) {
			if (null != RemoteControls) {
				RemoteControls.SetStatus (newStatus);
				if (newStatus == PlayerStatus.Uninitialized) {
					RemoteControls.AbandonFocus ();
					RemoteControls.UnregisterMediaButtons (true);
				}
			}
			base.OnStatusChanged (newStatus);
		}

		/// <summary>
		/// A null source, including a source that failed the LiveRadioStream cast in Load, returns
		/// null. The user's gender and birth year go in a nested StreamingParamsExtra bundle; a
		/// birthday in 1990 gives "1990".
		/// </summary>
		private Bundle ConvertLiveStreamSourceToBundle (LiveRadioStream liveStreamSource) {
			if (null == liveStreamSource)
				return null;

			var user = Session.CurrentUser;
			var gender = user.Gender.ToTritonSimpleString ();
			var year = user.Birthday.Year.ToString ();

			var streamParamsExtra = new Bundle ();
			streamParamsExtra.PutString ("dist", "SELBEVIO");
			streamParamsExtra.PutString ("gender", gender);
			streamParamsExtra.PutString ("yob", year);

			var bundle = new Bundle ();
			bundle.PutString ("AppId", "Selbevio");
			bundle.PutString ("BroadcasterId", "Cumulus");
			// The mount point id serves as both Callsign and Id.
			bundle.PutString ("Callsign", liveStreamSource.MountPointId);
			bundle.PutString ("Id", liveStreamSource.MountPointId);
			bundle.PutBundle ("StreamingParamsExtra", streamParamsExtra);

			return bundle;
		}

		/// <summary>
		/// The finalizer releases focus and media buttons in case the backend is collected without
		/// the player first reaching Uninitialized.
		/// </summary>
		~AndroidLivePlayerBackend () {
			RemoteControls.AbandonFocus ();
			RemoteControls.UnregisterMediaButtons (true);
		}
	}

	public class LiveAdPlayerEventArgs : EventArgs {
		public LiveAdPlayerEventArgs (Ad currentAd, bool isPlaying) {
			CurrentAd = currentAd;
			IsPlaying = isPlaying;
		}

		public Ad CurrentAd { get; private set; }
		public bool IsPlaying { get; private set; }
	}
}
