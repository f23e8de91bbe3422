/*
 * Drives a MireDex media player built from a Bundle and relays what it reports to a
 * SelbevioLiveBackendPlayerBase. Player error states become backend connection errors, track cue
 * points become LiveStreamCue objects straight away, and ad cue points are parsed asynchronously
 * with VastParser. Ads try the VAST URL first and fall back to inline VAST XML, each limited to
 * the acceptable ad sizes given at construction. LoadFromBundle must run before Play or Pause do
 * anything, since both ignore a null player.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Android.OS;
using Hyena;
using Syroza.Selbevio.Player;
using MireDex.Player;
using MediaPlayer = MireDex.Player.MediaPlayer;
using Drawing = System.Drawing;

namespace Selbevio.Android.Player
{
    public class AndroidTritonPlayerSession : Java.Lang.Object, MediaPlayer.IOnCuePointReceivedListener, MediaPlayer.IOnMediaPlayerStateChangedListener
    {
        private const string TAG = "AndroidTritonPlayerSession";

        /// <summary>
        /// Ad size list passed to every VastParser call to pick companion ads and images.
        /// </summary>
        private readonly Drawing.Size[] AdAccetableSizes;

        private MediaPlayer triton_player;
        private global::Android.Content.Context context;
        private SelbevioLiveBackendPlayerBase backend;

        public AndroidTritonPlayerSession(global::Android.Content.Context context, SelbevioLiveBackendPlayerBase backend, Drawing.Size[] adAcceptableSizes)
        {
            this.context = context;
            this.backend = backend;

            this.AdAccetableSizes = adAcceptableSizes;
        }

        public void Play()
        {
            if (triton_player != null)
            {
                triton_player.Play();
            }
        }

        public void Pause()
        {
            if (triton_player != null)
            {
                // Pause calls Stop, the same call LoadFromBundle uses to halt an old player.
                triton_player.Stop();
            }
        }

        public void LoadFromBundle(Bundle bundle)
        {
            if (triton_player != null)
            {
                // The previous player is stopped before being replaced so two streams do not run
                // at once.
                triton_player.Stop();
            }

            triton_player = new MireDex.Player.SyvoraPlayer(context, bundle);
            // This session receives both cue points and state changes, so it must exist for as
            // long as the player does.
            triton_player.SetOnCuePointReceivedListener(this);
            triton_player.SetOnMediaPlayerStateChangedListener(this);
        }

        /// <summary>
        /// Only the Error state is acted on; the error is sent to the backend before the player is
        /// stopped.
        /// </summary>
        public void OnMediaPlayerStateChanged(MediaPlayer player, MediaPlayer.State state)
        {
            if (state == MediaPlayer.State.Error)
            {
                var error = TrackPlaybackInfoError.LiveStreamFailed;

                // Geoblocked is the only error code told apart; all other errors report as
                // LiveStreamFailed.
                if (player.ErrorCode == MediaPlayer.Error.Geoblocked)
                {
                    error = TrackPlaybackInfoError.LiveStreamGeoblocked;
                }

                backend.LiveStreamConnectionError(error);
                player.Stop();
            }
        }

        public void OnCuePointReceived(MediaPlayer player, Bundle cuePoint)
        {
            if (cuePoint == null)
            {
                Log.Error(TAG, "Null CuePoint received");
                return;
            }

            // A missing "cue_type" gives null, which falls to the default branch like any other
            // unknown type.
            switch (cuePoint.GetString("cue_type"))
            {
                case "track":
                    var cue = GetLiveStreamCueForBundle(cuePoint);

                    backend.CuePointReceived(cue);

                    break;
                case "ad":
                    // Fire-and-forget: HandleAd is async void, so this method returns before the
                    // ad is parsed.
                    HandleAd(cuePoint);
                    break;
                default:
                    backend.NotifyUnknownStreamState(string.Empty, string.Empty, null);
                    break;
            }
        }

        private async void HandleAd(Bundle cuePoint)
        {
            LiveStreamCue triton_ad = null;

            // Catches failures such as a malformed "ad_vast_url", where the Uri constructor
            // throws, so the async void method cannot crash the app.
            try
            {
                triton_ad = await GetLiveStreamCueForAd(cuePoint);
            }
            catch (Exception)
            {
                Log.Error(TAG, "Error awaiting GetLiveStreamCueForAd");
            }

            // An ad that only yields an image URL is not enough; without a VastUrl it is reported
            // as an unknown stream state.
            if (triton_ad != null && !string.IsNullOrEmpty(triton_ad.VastUrl))
            {
                backend.CuePointReceived(triton_ad);
            }
            else
            {
                Log.Error(TAG, "Triton Live Stream Ad parsed, but no VAST content was found.");
                backend.NotifyUnknownStreamState(string.Empty, string.Empty, null);
            }
        }

        private async Task<LiveStreamCue> GetLiveStreamCueForAd(Bundle cuePoint)
        {
            var vastAdUrl = GetVastAdUrl(cuePoint);
            var vastXmlData = GetVastAdXmlData(cuePoint);

            // Returns null when the bundle holds neither a URL nor inline XML, which HandleAd
            // treats as a failed ad.
            if (vastAdUrl == null && vastXmlData == null)
            {
                return null;
            }

            var cue = new LiveStreamCue { CueType = LiveStreamCueType.Ad };

            if (vastAdUrl != null)
            {
                cue.VastUrl = await ParseVastAdUrl(vastAdUrl);
                cue.VastAdImageUrl = await ParseVastAdImageUrl(vastAdUrl);
            }

            // Inline XML is used only when the URL path gave no VastUrl, for example when
            // "ad_vast_url" is empty but "ad_vast" holds XML.
            if (vastXmlData != null && string.IsNullOrEmpty(cue.VastUrl))
            {
                // Each parse reads its own MemoryStream from the start.
                cue.VastUrl = await ParseVastAdUrl(vastXmlData);
                cue.VastAdImageUrl = await ParseVastAdImageUrl(GetVastAdXmlData(cuePoint));
            }

            return cue;
        }

        private LiveStreamCue GetLiveStreamCueForBundle(Bundle bundle)
        {

            if (bundle == null)
            {
                Log.Info(TAG, "Received null bundle");
                return null;
            }

            // Keys missing from the bundle take Bundle defaults: null for strings, 0 for the int
            // and long times, false for cue_display.
            var cueToReturn = new LiveStreamCue()
            {
                Artist = bundle.GetString("track_artist_name"),
                Album = bundle.GetString("track_album_name"),
                Track = bundle.GetString("cue_title"),
                CueTimeDuration = bundle.GetInt("cue_time_duration"),
                CueTimeStart = bundle.GetLong("cue_time_start"),
                TrackCoverUrl = bundle.GetString("track_cover_url"),
                CueDisplay = bundle.GetBoolean("cue_display"),
                TrackId = bundle.GetString("track_id"),
                ProgramId = bundle.GetString("program_id"),
                CueType = LiveStreamCueType.Track
            };

            return cueToReturn;
        }

        /// <summary>
        /// An empty or missing "ad_vast_url" returns null; a non-URI string makes the constructor
        /// throw.
        /// </summary>
        private Uri GetVastAdUrl(Bundle cuePoint)
        {
            var vastAdUrl = cuePoint.GetString("ad_vast_url");

            if (string.IsNullOrEmpty(vastAdUrl))
            {
                return null;
            }

            return new Uri(vastAdUrl);
        }

        private Stream GetVastAdXmlData(Bundle cuePoint)
        {
            var vastData = cuePoint.GetString("ad_vast");

            if (string.IsNullOrEmpty(vastData))
            {
                return null;
            }

            var byteArray = Encoding.UTF8.GetBytes(vastData);
            var stream = new MemoryStream();
            stream.Write(byteArray, 0, byteArray.Length);
            // Rewound to position 0 so the parser reads from the first byte rather than from the
            // end where writing stopped.
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }

        private async Task<string> ParseVastAdUrl(Uri vastAdUrl)
        {
            string vastResult = null;

            try
            {
                // A URI without a host skips the parse and returns null, sending
                // GetLiveStreamCueForAd to the XML path.
                if (!string.IsNullOrEmpty(vastAdUrl.Host))
                {
                    // Find Companion Ad creative URL for current device/acceptable sizes.
                    vastResult = await VastParser.GetVastCompanionAdUrl(vastAdUrl, AdAccetableSizes, false);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; null is returned so the caller can fall back.
                Log.Error(TAG, ex, "VastParser failed to parse uri");
            }

            return vastResult;
        }

        private async Task<string> ParseVastAdUrl(Stream vastXmlData)
        {
            string vastResult = null;

            try
            {
                // Find Companion Ad creative URL for current device/acceptable sizes.
                vastResult = await VastParser.GetVastCompanionAdUrl(vastXmlData, AdAccetableSizes);


            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex, "VastParser failed to parse xml data");
            }

            return vastResult;
        }

        private async Task<string> ParseVastAdImageUrl(Uri vastAdUrl)
        {
            string vastImageResult = null;

            try
            {
                if (!string.IsNullOrEmpty(vastAdUrl.Host))
                {
                    vastImageResult = await VastParser.GetVastAdImageUrl(vastAdUrl, AdAccetableSizes, false);
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex, "VastParser failed to parse uri");
            }

            return vastImageResult;
        }

        private async Task<string> ParseVastAdImageUrl(Stream vastXmlData)
        {
            string vastImageResult = null;

            try
            {
                vastImageResult = await VastParser.GetVastAdImageUrl(vastXmlData, AdAccetableSizes);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex, "VastParser failed to parse xml data");
            }

            return vastImageResult;
        }
    }
}
