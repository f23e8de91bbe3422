/*
 * Wraps a TritonPlayer built from a Bundle and turns its callbacks into calls on the owning live
 * backend. Play and Pause do nothing until LoadFromBundle has created a player. Track cue points
 * become LiveStreamCue objects for the backend. Ad cue points are resolved asynchronously into a
 * companion ad URL from VAST data. Error states are reported to the backend as stream failures.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Hyena;
using Hyena.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Player
{
	public class AndroidTritonPlayerSession : Java.Lang.Object, MireDex.Player.MediaPlayer.IOnCuePointReceivedListener, MireDex.Player.MediaPlayer.IOnMediaPlayerStateChangedListener
	{
		const string TAG = "AndroidTritonPlayerSession";

		/// <summary>
		/// These sizes come from the backend at construction and are passed to every VastParser
		/// call that resolves a companion ad URL.
		/// </summary>
		readonly System.Drawing.Size [] AdAccetableSizes;

		MireDex.Player.MediaPlayer triton_player;
		Android.Content.Context context;
		SelbevioLiveBackendPlayerBase backend;

		public AndroidTritonPlayerSession (Context context, SelbevioLiveBackendPlayerBase backend, System.Drawing.Size [] adAcceptableSizes)
		{
			this.context = context;
			this.backend = backend;
			this.AdAccetableSizes = adAcceptableSizes;
		}

		public void Play ()
		{
			if (triton_player != null)
				triton_player.Play ();
		}

		public void Pause ()
		{
			if (triton_player != null)
				triton_player.Stop ();
		}

		public void LoadFromBundle (Bundle bundle)
		{
			// The old player is stopped before it is replaced, and the new player gets this object
			// as both its cue point listener and its state listener.
			if (triton_player != null)
				triton_player.Stop ();

			triton_player = new MireDex.Player.TritonPlayer (context, bundle);
			triton_player.SetOnCuePointReceivedListener (this);
			triton_player.SetOnMediaPlayerStateChangedListener (this);
		}


		public void OnMediaPlayerStateChanged (MireDex.Player.MediaPlayer player, MireDex.Player.MediaPlayer.State state)
		{
			// Only the Error state is handled. A geoblocked error code is reported as
			// LiveStreamGeoblocked and any other code as LiveStreamFailed, and then the player is
			// stopped.
			if (state == MireDex.Player.MediaPlayer.State.Error) {
				
				var error = TrackPlaybackInfoError.LiveStreamFailed;

				if (player.ErrorCode == MireDex.Player.MediaPlayer.Error.Geoblocked) {
					error = TrackPlaybackInfoError.LiveStreamGeoblocked;
				}

				backend.LiveStreamConnectionError (error);
				player.Stop ();
			}
		}

		public void OnCuePointReceived (MireDex.Player.MediaPlayer player, Bundle cuePoint)
		{
			if (cuePoint == null) {
				Log.Error (TAG, "Null CuePoint received");
				return;
			}

			// cue_type selects the handling: track and ad cues are processed, and any other value,
			// including a missing one, reports an unknown stream state with empty strings.
			var cueName = cuePoint.GetString ("cue_type");

			switch (cueName) {
				case "track":
					// Triton got a new playing track, notify backend

					var cue = GetLiveStreamCueForBundle (cuePoint);
					backend.CuePointRecieved (cue);

					break;

				case "ad":
					// Triton has an Audio Ad playing. Let's find that cute url to play on the player

					HandleAd (cuePoint);
					break;

				default:

					// Null didn't come in. Seems as though something we didn't expect was sent down
					backend.NotifyUnknownStreamState (string.Empty, string.Empty, null);

					break;
			}
		}

		/// <summary>
		/// This runs as async void from the cue callback, so exceptions raised while building the
		/// ad cue are caught here. A failed lookup, or a cue without a VAST URL, reports an unknown
		/// stream state instead.
		/// </summary>
		async void HandleAd (Bundle cuePoint)
		{
			LiveStreamCue liveStreamCue = null;

			try {
				liveStreamCue = await GetLiveStreamCueForAd (cuePoint);

			} catch (Exception ex) {
				Log.Error (TAG, "Error awaiting GetLiveStreamCueForAd");
			}

			if (liveStreamCue != null && !String.IsNullOrEmpty (liveStreamCue.VastUrl)) {

				backend.CuePointRecieved (liveStreamCue);

			} else {
				Log.Error (TAG, "Triton Live Stream Ad parsed, but no VAST content was found.");
				backend.NotifyUnknownStreamState (String.Empty, String.Empty, null);
			}
		}

		async Task <LiveStreamCue> GetLiveStreamCueForAd (Bundle cuePoint)
		{
			var vastAdUrl = GetVastAdUrl (cuePoint);
			var vastAdXmlData = GetVastAdXmlData (cuePoint);

			// Returns null when the cue carries neither a VAST URL nor inline VAST XML.
			if (vastAdUrl == null && vastAdXmlData == null)
				return null;

			var liveStreamCue = new LiveStreamCue ();
			liveStreamCue.CueType = LiveStreamCueType.Ad;

			if (vastAdUrl != null)
				liveStreamCue.VastUrl = await ParseVastAdUrl (vastAdUrl);

			// Inline XML is parsed only when the URL path gave no companion URL. For example, a
			// URL lookup that logs an exception and returns null falls through to the XML.
			if (vastAdXmlData != null && String.IsNullOrEmpty (liveStreamCue.VastUrl)) {
				liveStreamCue.VastUrl = await ParseVastAdUrl (vastAdXmlData);
			}

			return liveStreamCue;
		}

		LiveStreamCue GetLiveStreamCueForBundle (Bundle bundle)
		{
			if (bundle == null) {
				Log.Info (TAG, "Received null bundle");
				return null;
			}

			// Copies track metadata from fixed bundle keys, so missing keys yield the Bundle
			// getters' defaults, and the cue is always typed as Track.
			return new LiveStreamCue () {
				Artist = bundle.GetString ("track_artist_name"),
				Album = bundle.GetString ("track_album_name"),
				Track = bundle.GetString ("cue_title"),
				CueTimeDuration = bundle.GetInt ("cue_time_duration"),
				CueTimeStart = bundle.GetLong ("cue_time_start"),
				TrackCoverUrl = bundle.GetString ("track_cover_url"),
				CueDisplay = bundle.GetBoolean ("cue_display"),
				TrackId = bundle.GetString ("track_id"),
				ProgramId = bundle.GetString ("program_id"),
				CueType = LiveStreamCueType.Track
			};

			// looking for valid fields in a track CuePoint object
			// see: http://docs.miredex.com/api/Mobile/Android/en/5.11.3/api/TritonPlayer/Android/com/miredex/player/element/TrackCuePoint.html
		}

		Uri GetVastAdUrl (Bundle cuePoint)
		{
			var url = cuePoint.GetString ("ad_vast_url");
			// Missing or empty values give null. A non-empty string that is not an absolute URI
			// makes the Uri constructor throw, and HandleAd catches that exception.
			if (String.IsNullOrEmpty (url))
				return null;

			return new Uri (url);
		}

		System.IO.Stream GetVastAdXmlData (Bundle cuePoint)
		{
			var vastXml = cuePoint.GetString ("ad_vast");

			if (String.IsNullOrEmpty (vastXml))
				return null;

			var bytes = System.Text.Encoding.UTF8.GetBytes (vastXml);
			var stream = new System.IO.MemoryStream ();

			stream.Write (bytes, 0, bytes.Length);
			// The stream is rewound after writing so that the parser reads the XML from its first
			// byte.
			stream.Seek (0, System.IO.SeekOrigin.Begin);

			return stream;
		}

		async Task <string> ParseVastAdUrl (Uri vastAdUrl)
		{
			string result = null;

			try {
				if (!string.IsNullOrEmpty (vastAdUrl.Host.ToString ())) {
					result = await VastParser.GetVastCompanionAdUrl (vastAdUrl, AdAccetableSizes, false);
				}

			} catch (Exception ex) {
				Log.Error (TAG, ex, "VastParser failed to parse uri");
			}

			return result;
		}

		async Task <string> ParseVastAdUrl (System.IO.Stream vastXmlData)
		{
			string result = null;

			try {
				result = await VastParser.GetVastCompanionAdUrl (vastXmlData, AdAccetableSizes);

			} catch (Exception ex) {
				Log.Error (TAG, ex, "VastParser failed to parse xml data");
			}

			return result;
		}

	}
}
