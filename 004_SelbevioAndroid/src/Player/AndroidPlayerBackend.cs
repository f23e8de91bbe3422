/*
 * Android playback backend that runs a pool of platform audio players through MediaPlayerManager
 * and turns their callbacks into the base player's status changes, position reports and track
 * transitions. The constructor builds or reuses a per-effect audio effects cache kept in
 * Session.AvailableAudioFx and uses it to decide whether the manager starts with effects on.
 * Effect changes arrive as bus messages and are replayed onto every player the pool creates. The
 * nested listener filters callbacks by which pool player raised them, and most paths meet in the
 * shared IsPrepared and HardPause flags. Volume is mapped onto the music stream of the system
 * AudioManager, and audio focus decides when a prepared player actually starts.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Media;
using Hyena;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Player.AudioFx;
using Syroza.Selbevio.Reporting;
using Selbevio.Android.Player.AudioFx;
using Selbevio.Android.Util;

namespace Selbevio.Android.Player
{
    internal sealed class AndroidPlayerBackend : SelbevioPlayerBackend
    {
        private const string TAG = "AndroidPlayerBackend";

        /// <summary>
        /// Present only when the device supports effects; a null value here is one of the
        /// conditions that turns SupportsAudioFx off.
        /// </summary>
        private AudioFxManager audio_fx_manager;
        /// <summary>
        /// Maps each effect type to a JSON object holding an "Enable" flag plus that effect's
        /// capability values; it is the same dictionary stored in Session.AvailableAudioFx, so
        /// settings outlive this backend instance.
        /// </summary>
        private IDictionary<AudioFxType, JsonObject> audio_fx_cache;

        /// <summary>
        /// Passed to every SetAndPrepareStream call on the manager.
        /// </summary>
        private const int WAIT_FOR_RESET_TIMEOUT = 2500;

        private MediaPlayerManager mp_manager;
        private MediaPlayerListener mp_listener;
        private AudioManager audio_manager;
        /// <summary>
        /// Set in OnCurrentSourceChanged; RecreateMediaPlayers uses it to force Normal playback
        /// mode for stations.
        /// </summary>
        private bool curr_source_is_station;
        /// <summary>
        /// Raw flag behind IsPrepared; it is cleared on every reset or error and set only by the
        /// listener's OnPrepared for the active player.
        /// </summary>
        private bool player_prepared;
        private PlaybackEventPositionReporter event_reporter;

        public AndroidPlayerBackend(Context context, ComponentName remoteControlReceiver)
        {
            // The reporter is handed this backend; its PositionTick event is hooked up only at the
            // end of the constructor.
            event_reporter = new PlaybackEventPositionReporter(this, null);

            RemoteControls = new RemoteControlHelper(context, remoteControlReceiver);
            mp_listener = new MediaPlayerListener(this);

            // Three paths decide the manager's effects flag: probe and cache capabilities when the
            // cache is empty, reuse the cache when it has entries, or build a manager with effects
            // off on devices without support.
            if (DeviceHelper.SupportsAudioFx) {
                audio_fx_manager = new AudioFxManager();
                audio_fx_cache = Session.AvailableAudioFx;

                if (audio_fx_cache.Count == 0) {
                    // We don't have cached audio effects capabilities. Grab the capabilities
                    // and save them so we don't have to recreate the MediaPlayerManager.
                    bool hasAdvancedSettings = (Session.CurrentUser != null && Session.CurrentUser.HasAdvancedSettings);
                    // With an empty cache, effects on the manager follow the user's advanced
                    // settings; a null CurrentUser yields false.
                    mp_manager = new MediaPlayerManager(DeviceHelper.AvailableMediaPlayers, mp_listener, hasAdvancedSettings);

                    foreach(AudioFxType fxType in audio_fx_manager.SupportedEffects) {
                        // Capabilities are read from the freshly created active player; effect
                        // types that return null are not added to the cache.
                        KeyValuePair<string, object>[] fxCaps = audio_fx_manager.GetFxCapabilities(fxType, mp_manager.ActiveMediaPlayer);

                        if (fxCaps != null) {
                            JsonObject obj = new JsonObject();
                            // Every newly cached effect starts disabled, so probing alone never
                            // changes the sound.
                            obj.Add("Enable", false);

                            foreach(KeyValuePair<string, object> kvp in fxCaps) {
                                obj.Add(kvp.Key, kvp.Value);
                            }

                            audio_fx_cache.Add(fxType, obj);
                        }
                    }

                    Session.AvailableAudioFx = audio_fx_cache;
                }
                else {
                    // With an existing cache, the manager starts with effects on only if at least
                    // one cached entry reads Enable as true; the scan stops at the first such
                    // entry.
                    bool hasBeenEnabled = false;

                    foreach(KeyValuePair<AudioFxType, JsonObject> fx in audio_fx_cache) {
                        JsonObject obj = audio_fx_cache[fx.Key];
                        bool isEnabled = false;

                        if (obj != null && obj.TryGetValue("Enable", out isEnabled) && isEnabled) {
                            hasBeenEnabled = true;
                            break;
                        }
                    }

                    mp_manager = new MediaPlayerManager(DeviceHelper.AvailableMediaPlayers, mp_listener, hasBeenEnabled);
                }
            }
            else {
                // Both nulls keep SupportsAudioFx false and make OnFrontendMessagesAvailable
                // ignore effect messages.
                audio_fx_manager = null;
                audio_fx_cache = null;
                mp_manager = new MediaPlayerManager(DeviceHelper.AvailableMediaPlayers, mp_listener, false);
            }

            audio_manager = (AudioManager)context.GetSystemService(Context.AudioService);

            // Each reporter tick pushes a non-seek position update to the base class.
            event_reporter.PositionTick += (b, c) => OnPositionChanged(false);

            // Removed again in Dispose(true); the handler keeps this backend reachable through the
            // session bus until then.
            Session.MessageBus.MessagesAvailable += OnFrontendMessagesAvailable;
        }

        /// <summary>
        /// Gates every effect apply and remove; it needs the effects manager, the player manager
        /// and the manager's EffectsEnabled flag all in place.
        /// </summary>
        private bool SupportsAudioFx {
            get { return audio_fx_manager != null && mp_manager != null && mp_manager.EffectsEnabled; }
        }

        protected override bool ResetNextStreamOnTrackRestart {
            get { return true; }
        }

        /// <summary>
        /// Runs when the object is collected, separately from Dispose, and releases media button
        /// registration and audio focus.
        /// </summary>
        ~AndroidPlayerBackend ()
        {
            // Make sure any remote registrations are cleaned up
            RemoteControls.UnregisterMediaButtons(true);
            RemoteControls.AbandonFocus();
        }

        bool disposed = false;

        /// <summary>
        /// The disposed flag makes repeat calls no-ops, so the bus handler is removed and the base
        /// class disposed at most once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing) {
                Session.MessageBus.MessagesAvailable -= OnFrontendMessagesAvailable;
            }

            disposed = true;

            base.Dispose (disposing);
        }

        /// <summary>
        /// Only AudioFxSettingsChangedMessage is handled, and only when effects are supported on
        /// this device; other messages pass through untouched. New values go to both the active and
        /// the next player, so a prebuffered track already carries them, and are then merged into
        /// the cache and written back to Session.
        /// </summary>
        void OnFrontendMessagesAvailable(object sender, MessagesAvailableEventArgs args)
        {
            foreach(Message message in args.Messages) {
                if (message is AudioFxSettingsChangedMessage && audio_fx_manager != null) {
                    if (!mp_manager.EffectsEnabled) {
                        mp_manager.EffectsEnabled = true;
                    }

                    if (mp_manager.EffectsEnabled) {
                        AudioFxSettingsChangedMessage fxMessage = (AudioFxSettingsChangedMessage)message;

                        ApplyAudioFx(mp_manager.ActiveMediaPlayer, fxMessage.FxType, fxMessage.FxCapabilities);
                        ApplyAudioFx(mp_manager.NextMediaPlayer, fxMessage.FxType, fxMessage.FxCapabilities);

                        // Incoming keys overwrite or extend the cached entry, so keys not in the
                        // message keep their earlier values.
                        JsonObject obj = audio_fx_cache[fxMessage.FxType];

                        foreach(KeyValuePair<string, object> kvp in fxMessage.FxCapabilities) {
                            obj[kvp.Key] = kvp.Value;

                            // Choosing a preset changes the band levels on the player, so the
                            // levels it produced are read back from the active player and stored;
                            // if the read returns null, the old cached levels stay.
                            if (kvp.Key == "UsePreset") {
                                object bandLvl = audio_fx_manager.GetFxCapability(fxMessage.FxType, mp_manager.ActiveMediaPlayer, "BandLevels");

                                if (bandLvl != null) {
                                    obj["BandLevels"] = bandLvl;
                                }
                            }
                        }

                        audio_fx_cache[fxMessage.FxType] = obj;
                        Session.AvailableAudioFx = audio_fx_cache;
                    }
                    else {
                        Log.Warning(TAG, "Unable to enable audio effects with MediaPlayerManager");
                    }
                }
            }
        }

        /// <summary>
        /// Called through the listener's OnCreated; replays every cached effect onto the new player
        /// so effects survive player recycling and pool rebuilds.
        /// </summary>
        private void OnIAudioPlayerCreated (IAudioPlayer player)
        {
            if (SupportsAudioFx) {
                // Need to apply any FX settings to the new media player
                foreach(KeyValuePair<AudioFxType, JsonObject> kvp in audio_fx_cache) {
                    ApplyAudioFx(player, kvp.Key, audio_fx_cache[kvp.Key]);
                }
            }
        }

        /// <summary>
        /// Called through the listener's OnReleased, so effect instances are removed before the
        /// player goes away.
        /// </summary>
        private void OnIAudioPlayerReleased (IAudioPlayer player)
        {
            if (SupportsAudioFx) {
                // Make sure we clean up the audio FX instances on the media player
                audio_fx_manager.RemoveFx(player);
            }
        }

        /// <summary>
        /// Does nothing unless effects are supported and the player, the capabilities and a
        /// readable Enable value all exist. Example: {Enable: true, BandLevels: ...} calls ApplyFx
        /// with only the BandLevels pair, while Enable false calls DisableFx and ignores the other
        /// keys.
        /// </summary>
        private void ApplyAudioFx(IAudioPlayer player, AudioFxType fxType, JsonObject fxCaps)
        {
            if (!SupportsAudioFx) {
                return;
            }

            bool enableFx = false;

            if (player != null && fxCaps != null && fxCaps.TryGetValue("Enable", out enableFx)) {
                if (enableFx) {
                    List<KeyValuePair<string, object>> pairs = new List<KeyValuePair<string, object>>();

                    foreach(KeyValuePair<string, object> kvp in fxCaps) {
                        if (kvp.Key != "Enable") {
                            pairs.Add(kvp);
                        }
                    }

                    audio_fx_manager.ApplyFx(fxType, player, pairs.ToArray());
                }
                else {
                    audio_fx_manager.DisableFx(fxType, player);
                }
            }
        }

        public RemoteControlHelper RemoteControls { get; private set; }

        /// <summary>
        /// The getter also requires an active player, so it reads false after the pool loses its
        /// active player even if the flag is set; the setter touches only the flag.
        /// </summary>
        bool IsPrepared {
            get { return player_prepared && mp_manager.ActiveMediaPlayer != null; }
            set { player_prepared = value; }
        }

        bool InGaplessPlaybackMode {
            get { return mp_manager.PlaybackMode == AudioPlaybackMode.Gapless; }
        }

        /// <summary>
        /// When true, OnBufferingUpdate sends no download progress at all.
        /// </summary>
        public override bool UsesOneStream {
            get { return DeviceHelper.DeviceRequiresChunkedEncoding; }
        }

        protected override bool PrebufferNextTrack {
            get { return true; }
        }

        #region SelbevioPlayer implementation

        /// <summary>
        /// Raised after the base class has handled the error, and only when someone is subscribed.
        /// </summary>
        public event Action<ErrorMessage> PlaybackError;

        /// <summary>
        /// Set by a user pause or a platform reset and cleared by Play or a manual track change;
        /// while set, regaining audio focus does not restart playback.
        /// </summary>
        public bool HardPause { get; private set; }

        public override bool IsPaused {
            get { return base.IsPaused || HardPause; }
        }

        public override void NotifyError (ErrorMessage error)
        {
            base.NotifyError (error);
            if (PlaybackError != null) {
                PlaybackError (error);
            }
        }

        /// <summary>
        /// Remote control state is refreshed only when not pause-locked, but a Stopped status
        /// always gives up focus and media buttons before the base class sees it.
        /// </summary>
        protected override void OnStatusChanged (PlayerStatus newStatus)
        {
            if (!IsPauseLocked) {
                RemoteControls.SetStatus (newStatus);
                RemoteControls.SetCurrentViewData (new RemoteViewsData (this));
            }

            if (newStatus == PlayerStatus.Stopped) {
                RemoteControls.AbandonFocus ();
                RemoteControls.UnregisterMediaButtons (true);
            }

            base.OnStatusChanged (newStatus);
        }

        /// <summary>
        /// Resets every player without rebuilding the pool.
        /// </summary>
        protected override void OnEndOfSource ()
        {
            // Keep the MediaPlayerManager player pool, but reset the players
            ResetMediaPlayers ();

            base.OnEndOfSource ();
        }

        #endregion

        #region SelbevioPlayerBackend implementation

        protected override PlaybackEventReporter EventReporter {
            get { return event_reporter; }
        }

        /// <summary>
        /// The stream must belong to CurrentTrack; otherwise this throws before any player or
        /// status is touched.
        /// </summary>
        protected override void LoadStreamForPlayback ()
        {
            if (CurrentTrack == null || CurrentStream.PlaybackKey.ObjectKey != CurrentTrack.ObjectKey)
                throw new InvalidOperationException ("Invalid stream track key; does not match CurrentTrack or CurrentTrack is null");

            try {
                // Loading while paused keeps the paused status and does not ask for audio focus.
                if (!IsPaused) {
                    OnStatusChanged (PlayerStatus.Contacting);
                    RemoteControls.RequestFocus ();
                }

                // This also creates the next media player if we're in gapless playback mode
                bool alreadyPrepared = InitializeMediaPlayer (CurrentStream);

                if (!IsPauseLocked) {
                    RemoteControls.RegisterMediaButtons (true, false);
                    RemoteControls.SetCurrentViewData (new RemoteViewsData (this));
                }

                // A player that already holds this stream and is prepared will not raise
                // OnPrepared again, so the callback is invoked by hand to mark it prepared and
                // start it.
                if (alreadyPrepared) {
                    // Force OnPrepared to run since we're in gapless playback mode, otherwise the transition to Playing can stall
                    mp_listener.OnPrepared (mp_manager.ActiveMediaPlayer);

                    // If we were playing, force the transition to Playing status to make the TransportButton buttons consistent
                    if (InGaplessPlaybackMode && IsPlaying) {
                        OnStatusChanged (PlayerStatus.Playing);
                    }
                }
            } catch (Exception e) {
                // Any failure is routed through the listener's OnError, so error reporting and
                // skipping to the next track stay in one place.
                Log.Error (TAG, e, "Exception creating and preparing our media player for track {0}!", CurrentTrack);
                // Since we're not going through the IAudioPlayer abstraction here for our MediaPlayer, textual info may not be set
                mp_listener.OnError (mp_manager.ActiveMediaPlayer, new UnknownLoadStreamError ());
            }
        }

        /// <summary>
        /// A gapless active player queues the stream itself; otherwise a second pool player, if
        /// there is one, is reset and prepared; a single Normal player prebuffers nothing.
        /// </summary>
        protected override void OnPrebufferStreamReady (AudioStream stream)
        {
            IAudioPlayer preloadablePlayer = mp_manager.ActiveMediaPlayer;

            if (preloadablePlayer != null && preloadablePlayer.PlaybackMode == AudioPlaybackMode.Gapless) {
                preloadablePlayer.SetNextDataSource (stream);
            } else if (mp_manager.HasMultiplePlayers) {
                Log.Info (TAG, "Initializing prebuffer media player");
                mp_manager.ResetNextPlayer ();

                mp_manager.SetAndPrepareStream (mp_manager.NextMediaPlayer, stream, WAIT_FOR_RESET_TIMEOUT);
            }
        }

        /// <summary>
        /// Players cycle except on automatic gapless transitions, where the active player already
        /// has the stream queued. Returns true only when the active player holds this stream and is
        /// prepared; if it holds the stream but is still preparing, nothing is redone and
        /// OnPrepared finishes the job.
        /// </summary>
        bool InitializeMediaPlayer (AudioStream stream)
        {
            if (!InGaplessPlaybackMode || stream.IsManualPlay) {
                mp_manager.CyclePlayers ();
            }

            IAudioPlayer mp = mp_manager.ActiveMediaPlayer;
            bool alreadyPrepared = false;

            if (mp.Stream == stream) {
                if (mp.IsPrepared) {
                    alreadyPrepared = true;
                }
            }
            else {
                ResetActivePlayer ();

                // A false return from the manager is reported as a load error through the
                // listener.
                if (!mp_manager.SetAndPrepareStream (mp_manager.ActiveMediaPlayer, stream, WAIT_FOR_RESET_TIMEOUT)) {
                    mp_listener.OnError (mp, new SetAndPrepareStreamError ());
                }
            }

            return alreadyPrepared;
        }

        /// <summary>
        /// Stops position ticks, resets only the active player and pushes a position update, which
        /// reads zero because IsPrepared is now false.
        /// </summary>
        void ResetActivePlayer ()
        {
            event_reporter.StopPositionTimer();
            mp_manager.ResetActivePlayer ();
            IsPrepared = false;
            OnPositionChanged (false);
        }

        /// <summary>
        /// Same as ResetActivePlayer but resets every player in the pool.
        /// </summary>
        void ResetMediaPlayers ()
        {
            event_reporter.StopPositionTimer();
            mp_manager.ResetAllPlayers ();
            IsPrepared = false;
            OnPositionChanged (false);
        }

        /// <summary>
        /// Stops playback, picks the playback mode, rebuilds the pool and plays again only when
        /// autoPlay is true.
        /// </summary>
        public void RecreateMediaPlayers (bool autoPlay = false)
        {
            Stop();

            AudioPlaybackMode newPlaybackMode = curr_source_is_station
                    ? AudioPlaybackMode.Normal
                    : Session.PlaybackMode;

            // Only reset the default playback mode if we're in a music queue, so that stations continue to use the standard MediaPlayer
            mp_manager.SetPlaybackMode (newPlaybackMode, false);

            Log.Info (TAG, "Recreating audio players in {0} playback mode", newPlaybackMode);

            mp_manager.RecreateMediaPlayerPool ();

            if (autoPlay) {
                Play ();
            }
        }

        public void BecomeMasterAndLoadSource (ISourceLoadRequest request)
        {
            // Master status is taken before the source loads, so loading happens under the new
            // role.
            BecomeMaster (Session.IsSelbevioServiceAccessible);
            LoadSource (request);
        }

        /// <summary>
        /// Reports volume as a fraction of the music stream maximum: maximum 15 and current 9 gives
        /// 0.6; a maximum of 0 returns 0 instead of dividing by zero.
        /// </summary>
        public override double Volume {
            get {
                int maxVolume = audio_manager.GetStreamMaxVolume (global::Android.Media.Stream.Music);
                return maxVolume != 0
                    ? (audio_manager.GetStreamVolume(global::Android.Media.Stream.Music) / Convert.ToDouble (maxVolume))
                    : 0d;
            }
            // Maps back by flooring: 0.5 with a maximum of 15 gives 7.5, stored as step 7; no UI
            // flags are passed.
            set {
                audio_manager.SetStreamVolume(global::Android.Media.Stream.Music,
                        (int)Math.Floor(value * audio_manager.GetStreamMaxVolume(global::Android.Media.Stream.Music)),
                        0);
            }
        }

        /// <summary>
        /// Uses the same floored mapping as the Volume setter, showing the system volume UI only
        /// when showUI is true.
        /// </summary>
        public override void SetVolume (double volume, bool showUI)
        {
            VolumeNotificationFlags flags = showUI ? VolumeNotificationFlags.ShowUi : 0;

            audio_manager.SetStreamVolume (global::Android.Media.Stream.Music,
                   (int)Math.Floor (volume * audio_manager.GetStreamMaxVolume (global::Android.Media.Stream.Music)), flags);
        }

        /// <summary>
        /// The player's position is in milliseconds; before preparation the position is zero.
        /// </summary>
        public override TimeSpan Position {
            get { return IsPrepared ? TimeSpan.FromMilliseconds(mp_manager.ActiveMediaPlayer.CurrentPosition) : TimeSpan.Zero; }
        }

        /// <summary>
        /// Falls back to the base duration until the active player is prepared and reports a
        /// positive length.
        /// </summary>
        public override TimeSpan Duration {
            get { return IsPrepared && mp_manager.ActiveMediaPlayer.Duration > 0 ?
                    TimeSpan.FromMilliseconds(mp_manager.ActiveMediaPlayer.Duration) : base.Duration; }
        }

        public override bool CanPause {
            get { return true; }
        }

        public override bool CanSeek {
            get { return DeviceHelper.DeviceCanSeek; }
        }

        /// <summary>
        /// HardPause is set first so a later focus change cannot restart playback; the Stopped
        /// status then gives up focus and media buttons before the pool is reset.
        /// </summary>
        protected override void ResetPlatformPlayer ()
        {
            HardPause = true;
            OnStatusChanged (PlayerStatus.Stopped);
            ResetMediaPlayers ();
        }

        /// <summary>
        /// Manual changes clear a hard pause, mark Contacting and reset the active player;
        /// automatic changes reset only a Normal mode player, since a gapless player already has
        /// the next source queued.
        /// </summary>
        public override void TransitionTrack(bool manual)
        {
            if (manual) {
                if (IsPaused) {
                    HardPause = false;
                    OnStatusChanged(PlayerStatus.Contacting);
                }
                // No transition to happen here, so just presumed to go straight to playing when Play() is called
                ResetActivePlayer();
            } else {
                if ( mp_manager.ActiveMediaPlayer != null && mp_manager.ActiveMediaPlayer.PlaybackMode == AudioPlaybackMode.Normal ) {
                    ResetActivePlayer();
                }

                // Straight to PlaySource(), call Play() after to prepare and play asap
            }
        }

        /// <summary>
        /// When prepared but not playing, focus is requested and HandleAudioFocus does the actual
        /// start at the volume the focus allows.
        /// </summary>
        public override void Play ()
        {
            base.Play ();

            if (IsPrepared) {
                if (!this.mp_manager.ActiveMediaPlayer.IsPlaying) {
                    RemoteControls.RequestFocus ();
                    HardPause = false;
                    HandleAudioFocus (RemoteControls.Focus);

                    // PreviousStatus should be Paused if we may auto-resume
                    if (PreviousStatus == PlayerStatus.Paused) {
                        // We're resuming from a pause without a call to LoadStreamForPlayback() (which, in turn, would
                        // result in new PlaybackEvents), so we must inform the PositionReporter that we're resuming
                        NotifyManualResume ();
                    }
                }
            }
            else if (CurrentSourceKey != (ObjectKey)(string)null) {
                OnStatusChanged (PlayerStatus.Contacting);
                PlayLoadedSource (true);
            }
        }

        public override void Pause ()
        {
            Pause(true);
        }

        /// <summary>
        /// HardPause is sticky: a focus-loss Pause(false) never clears a user's earlier hard pause.
        /// The player itself is paused and ticks stopped only if it is prepared and actually
        /// playing.
        /// </summary>
        public void Pause (bool hardPause)
        {
            HardPause = HardPause || hardPause;
            if (CurrentStatus != PlayerStatus.Stopped) {
                OnStatusChanged (PlayerStatus.Paused);
            }

            if (IsPrepared && mp_manager.ActiveMediaPlayer.IsPlaying) {
                mp_manager.ActiveMediaPlayer.Pause ();
                event_reporter.StopPositionTimer();
                NotifyManualPause ();
            }
        }

        /// <summary>
        /// Ignored until prepared. A target at or past the end skips instead: duration 180000 ms
        /// with msec 180000 calls SkipNext.
        /// </summary>
        public override void SeekTo (int msec)
        {
            if (IsPrepared) {
                if (msec < Duration.TotalMilliseconds) {
                    Log.Info (TAG, "Seeking to position {0}", msec);
                    mp_manager.ActiveMediaPlayer.SeekTo (msec);
                    event_reporter.TrackSeek (TimeSpan.FromMilliseconds(msec));
                } else {
                    Log.Info (TAG, "Seek requested to end of track - skipping to next}");
                    SkipNext ();
                }
            }
        }

        #region Audio Focus

        /// <summary>
        /// Total focus loss pauses softly, so a later focus gain can resume; a hard pause blocks
        /// any restart. Full focus plays at volume 1.0, and any other kept focus ducks to 0.1; a
        /// stopped player is started, ticks begin and the status becomes Playing.
        /// </summary>
        public void HandleAudioFocus (SelbevioAudioFocus newFocus)
        {
            if (!IsPrepared)
                return;

            // If we've lost our focus entirely, pause
            if (newFocus == SelbevioAudioFocus.NoFocusNoDuck) {
                if (IsPlaying) {
                    Pause (false);
                }
                return;
            }

            if (HardPause)
                return;

            float volume = (newFocus == SelbevioAudioFocus.Focused) ? 1.0f : 0.1f;

            mp_manager.ActiveMediaPlayer.SetVolume(volume, volume);

            if (!HardPause && !mp_manager.ActiveMediaPlayer.IsPlaying) {
                mp_manager.ActiveMediaPlayer.Start ();
                event_reporter.StartPositionTimer ();
                OnStatusChanged(PlayerStatus.Playing);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// A null source is ignored. The pool is rebuilt when a station arrives while gapless, or a
        /// non-station arrives in Normal mode while the session wants gapless; it plays again only
        /// if the change was not triggered by a load.
        /// </summary>
        protected override void OnCurrentSourceChanged (Source newSource, bool triggeredByLoad = false)
        {
            if (newSource == null)
                return;

            curr_source_is_station = newSource is Station;

            Log.Info (TAG, "Current source has changed, is station: {0}", curr_source_is_station);

            if ((curr_source_is_station && InGaplessPlaybackMode)
                    || (!curr_source_is_station && !InGaplessPlaybackMode && Session.PlaybackMode == AudioPlaybackMode.Gapless)) {
                RecreateMediaPlayers (!triggeredByLoad);
            }
        }

        /// <summary>
        /// Only these two setting names rebuild the pool, without auto-play.
        /// </summary>
        protected override void SettingsChanged (string settingsName)
        {
            if (settingsName == "useNativePlayback" ||
                settingsName == "PlaybackModeKey")
            {
                RecreateMediaPlayers (false);
            }
        }

        #region Members

        /// <summary>
        /// Forwards platform player callbacks to the backend, ignoring callbacks from pool players
        /// that are not the one concerned.
        /// </summary>
        private class MediaPlayerListener : IAudioPlayerListener
        {
            private readonly AndroidPlayerBackend player;

            public MediaPlayerListener (AndroidPlayerBackend player)
            {
                this.player = player;
            }

            public void OnCreated (IAudioPlayer mp)
            {
                player.OnIAudioPlayerCreated (mp);
            }

            public void OnReleased (IAudioPlayer mp)
            {
                player.OnIAudioPlayerReleased (mp);
            }

            /// <summary>
            /// Only the active player's completion ends the track, followed by an automatic,
            /// non-manual skip.
            /// </summary>
            public void OnCompletion (IAudioPlayer mp)
            {
                if (mp != player.mp_manager.ActiveMediaPlayer) {
                    Log.Warning (TAG, "OnCompletion() callback called from an audio player that is not the active player");
                    return;
                }

                player.NotifyTrackEnded ();
                player.SkipNext (false);
            }

            /// <summary>
            /// Stream quality is taken from the active player even when another player raised the
            /// callback. Stale players are released, a prepared next player is left waiting, and
            /// only the active player is marked prepared and, unless paused, started and reported
            /// ready.
            /// </summary>
            public void OnPrepared (IAudioPlayer mp)
            {
                var innerBus = player.mp_manager.ActiveMediaPlayer;

                if (innerBus != null) {
                    Session.MessageBus.Send (new StreamQualityMessage (TAG) { Quality = innerBus.StreamQuality });
                }

                if (player.mp_manager.RemoveFromStaleList (mp)) {
                    mp.Release ();
                    Log.Info (TAG, "OnPrepared: prepared player was in the stale list and has now been removed");
                    return;
                }

                if (mp == player.mp_manager.NextMediaPlayer) {
                    Log.Info (TAG, "OnPrepared: prepared player is next player");
                    return;
                }

                if (mp != player.mp_manager.ActiveMediaPlayer) {
                    Log.Info (TAG, "OnPrepared: prepared player is not active or next player");
                    return;
                }

                player.IsPrepared = true;

                if (player.IsPaused) {
                    Log.Info (TAG, "OnPrepared ignored, since now paused");
                    return;
                }

                player.OnStatusChanged (PlayerStatus.BufferingStopped);
                player.Play();

                player.NotifyTrackReady ();
            }

            public void OnSeekComplete (IAudioPlayer mp)
            {
                if (mp != player.mp_manager.ActiveMediaPlayer) {
                    return;
                }

                player.OnPositionChanged (true);
            }

            /// <summary>
            /// Only the active player reports progress, and none is sent when one stream is used.
            /// </summary>
            public void OnBufferingUpdate (IAudioPlayer mp, int percent)
            {
                if (mp == player.mp_manager.NextMediaPlayer) {
                    return;
                }

                if (mp != player.mp_manager.ActiveMediaPlayer) {
                    return;
                }

                if (player.UsesOneStream) {
                    return;
                }

                // On the GalaxyS, our buffer percent is initially always zero.
                // Work around this by:
                // For multiple player pool, assume buffer percent is accurate only after prepared, so don't show any progress until then; or
                // For single player pool, assume buffering is complete after the first buffer percent update, and let the initial track downloading
                //    progress go straight to 100%; do not attempt to prepare the next track until after this initial track event is complete.
                if (!DeviceHelper.CanTrustMediaPlayerBufferPercent && !player.IsPrepared) {
                    return;
                }

                // Example: 50 percent becomes 0.505 and 100 percent becomes 1.005.
                double progress = (percent / 100.0) + 0.005;

                player.SendStreamDownloadProgress (player.CurrentPlaybackKey, progress, false);

                // A full buffer triggers preloading of the next track.
                if (percent == 100) {
                    player.PreloadNextTrack ();
                }
            }

            /// <summary>
            /// Returns false for other players or null info. Buffering info changes status only
            /// while playing, and a buffering end is acted on only after a matching buffering
            /// start.
            /// </summary>
            public bool OnInfo (IAudioPlayer mp, IAudioInfo info)
            {
                if (mp != player.mp_manager.ActiveMediaPlayer || info == null) {
                    return false;
                }

                Log.Info (TAG, info.Description);

                if (player.IsPlaying) {
                    switch (info.Detail) {
                    case AudioInfoDetail.BufferingStart:
                        player.OnStatusChanged (PlayerStatus.BufferingStarted);
                        break;
                    case AudioInfoDetail.BufferingEnd:
                        if (player.CurrentStatus == PlayerStatus.BufferingStarted) {
                            player.OnStatusChanged (PlayerStatus.BufferingStopped);
                            player.OnStatusChanged (PlayerStatus.Playing);
                        }
                        break;
                    default:
                        break;
                    }
                }
                return true;
            }

            /// <summary>
            /// Errors from non-active players or null errors return false. Since Pause() sets
            /// HardPause, an error that stops playback always counts as lost hope. Lost hope also
            /// follows when already paused or when no next track key exists; then the error asks
            /// the base to stop and no skip is tried.
            /// </summary>
            public bool OnError (IAudioPlayer mp, IAudioError error)
            {
                if (mp != player.mp_manager.ActiveMediaPlayer || error == null) {
                    return false;
                }

                // Clean up, stop playback and reset
                if (error.StopPlayback) {
                    player.Pause ();
                }

                player.IsPrepared = false;

                var trackKey = player.CurrentPlaybackKey;
                string message = string.Format ("{0}, Track={1}", error.Description, trackKey);

                // If media player is broken with no hope of skipping somewhere else, just don't do it
                bool lostHope = player.IsPaused || player.NextTrackKey == PlaybackKey.Empty || player.NextTrackKey.ObjectKey == ObjectKey.Empty;

                if (lostHope) {
                    Log.Error (TAG, message);
                } else {
                    Log.Error (TAG, message);
                }

                player.NotifyError (new TrackPlaybackErrorMessage (TAG) {
                    TrackKey = trackKey, PlaybackInfoError = error.Info,
                    Message = message, StopPlayback = lostHope
                });

                if (!lostHope) {
                    player.SkipNext (false);
                }
                return true;
            }
        }

        #endregion
    }
}
