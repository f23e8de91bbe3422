/*
 * Keeps a fixed-size pool of audio players and rotates through it, so one slot is active while the
 * next can be prepared. Players are built as a native player, an AudioTrack-based player or a
 * SelbevioMediaPlayer, depending on device flags. The native engine is initialized when a media
 * decoder exists, and the pool is filled in the constructor; active_media_player_index stays -1
 * until the pool exists. CyclePlayers resets the active player and advances the index, and
 * ResetPlayer replaces any player that cannot be reset cleanly. Changing effects or playback mode
 * rebuilds every slot, and players replaced while still preparing wait in a stale set until a
 * timer releases them.
 */
using System;
using Hyena;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Selbevio.Android.Util;

namespace Selbevio.Android.Player
{
    internal class MediaPlayerManager
    {
        public MediaPlayerManager(
            int poolSize, IAudioPlayerListener mediaPlayerListener, bool enableEffects)
        {
            // Sets the device-wide flag that CreateNewMediaPlayer reads to choose the native
            // player over the AudioTrack player when a media decoder exists.
            DeviceHelper.UseNativePlayback = true;
            pool_size = poolSize;
            mp_listener = mediaPlayerListener;
            // Effects are forced off on devices without audio effect support, whatever
            // enableEffects says.
            effects_enabled = DeviceHelper.SupportsAudioFx ? enableEffects : false;
            // The native engine is initialized before SetupMediaPlayerPool creates the first
            // players.
            if (DeviceHelper.HasMediaDecoder) {
                SelbevioNativePlayer.Initialize(
                    effects_enabled,
                    (UInt32)DeviceHelper.NativeBufferSizeFrames,
                    44100u);
            }
            // The playback mode is copied from the session once here; later changes come only
            // through SetPlaybackMode.
            mp_playback_mode = Syroza.Selbevio.Session.PlaybackMode;
            SetupMediaPlayerPool();
        }

        public AudioPlaybackMode PlaybackMode
        {
            get { return mp_playback_mode; }
        }

        public bool HasMultiplePlayers
        {
            // True only for a pool of two or more players; with a single player NextMediaPlayer
            // returns null and ResetNextPlayer does nothing.
            get { return media_player_pool.Count > 1; }
        }

        public IAudioPlayer ActiveMediaPlayer
        {
            get {
                // An index of -1 means the pool has not been set up yet, which gives null.
                if (active_media_player_index >= 0) {
                    lock (media_player_pool) {
                        return media_player_pool[active_media_player_index];
                    }
                }
                return null;
            }
        }

        public IAudioPlayer NextMediaPlayer
        {
            get {
                if (HasMultiplePlayers) {
                    lock (media_player_pool) {
                        // Wraps around: with three players and active index 2, the next player is
                        // at index 0.
                        return media_player_pool[GetNextMediaPlayerIndex()];
                    }
                }
                return null;
            }
        }

        public bool EffectsEnabled
        {
            get { return effects_enabled; }

            set {
                // Setting the same value, or enabling effects on a device without audio effect
                // support, changes nothing. Otherwise the native engine is shut down and
                // reinitialized with the new setting, every slot is rebuilt, and only then is the
                // flag stored.
                if (effects_enabled == value) {
                    return;
                }
                if (value == true && DeviceHelper.SupportsAudioFx == false) {
                    return;
                }

                SelbevioNativePlayer.Shutdown();
                SelbevioNativePlayer.Initialize(
                    value,
                    (UInt32)DeviceHelper.NativeBufferSizeFrames,
                    44100u);

                RecreateMediaPlayerPool();

                effects_enabled = value;
            }
        }

        private IAudioPlayer CreateNewMediaPlayer()
        {
            // With a media decoder, the native player is used if UseNativePlayback is set,
            // otherwise an AudioTrack player sized to the native buffer in frames. Without a
            // decoder a SelbevioMediaPlayer is built, and it gets no playback mode. The listener
            // hears of every new player through OnCreated.
            IAudioPlayer player = null;

            if (DeviceHelper.HasMediaDecoder) {
                int sample_rate = DeviceHelper.NativeSamplingRateHz;
                int frames = DeviceHelper.NativeBufferSizeFrames;

                if (DeviceHelper.UseNativePlayback) {
                    player = new SelbevioNativePlayer {
                        Listener = mp_listener,
                        PlaybackMode = mp_playback_mode
                    };
                } else {
                    int buffer_size = frames;
                    player = new SelbevioAudioTrackPlayer(
                        44100,
                        buffer_size) {
                        Listener = mp_listener,
                        PlaybackMode = mp_playback_mode
                    };
                }
            } else {
                player = new SelbevioMediaPlayer { Listener = mp_listener };
            }
            mp_listener.OnCreated(player);

            return player;
        }

        /// <summary>
        /// The finalizer shuts the native engine down when the device has a media decoder.
        /// </summary>
        ~MediaPlayerManager()
        {
            if (DeviceHelper.HasMediaDecoder)
                SelbevioNativePlayer.Shutdown();
        }

        public void ResetActivePlayer()
        {
            // Before setup the index is -1, which ResetPlayer's bounds check ignores.
            ResetPlayer(active_media_player_index);
        }

        public void ResetNextPlayer()
        {
            if (!HasMultiplePlayers)
                return;

            ResetPlayer(GetNextMediaPlayerIndex());
        }

        public void ResetAllPlayers()
        {
            for (int i = 0; i < media_player_pool.Count; ++i)
                ResetPlayer(i);
        }

        private void ResetPlayer(int index)
        {
            // Out-of-range indices, empty slots and players already reset are skipped.
            if (index < 0 || index >= media_player_pool.Count)
                return;

            IAudioPlayer player = null;

            // Only the slot read holds the lock; the player calls that follow run outside it.
            lock (media_player_pool)
                player = media_player_pool[index];

            if (player == null || player.IsReset)
                return;

            bool release_needed = false;

            try {
                // A player in Error, resetting or preparing state is not reset but replaced. A
                // playing player is stopped first in every case.
                release_needed = player.State == AudioPlayerState.Error
                    || player.IsResetting
                    || player.IsPreparing;

                if (player.IsPlaying) {
                    Log.Info(
                        TAG,
                        "Stopping player at index {0} in state {1}",
                        index,
                        player.State);
                    player.Stop();
                }

                if (!release_needed) {
                    Log.Info(
                        TAG,
                        "Resetting player at index {0} in state {1}",
                        index,
                        player.State);

                    player.Reset();
                }
            } catch (Exception e) {
                Log.Error(
                    TAG,
                    e,
                    "Exception when resetting media player {0}!",
                    index);

                // If Stop or Reset throws, the slot is replaced, just as when the player ends
                // neither reset nor resetting.
                release_needed = true;
            }

            if (release_needed || (!player.IsReset && !player.IsResetting)) {
                try {
                    // A player still preparing is parked instead of being released at once; the
                    // stale timer releases it later.
                    if (player.IsPreparing) {
                        AddToStaleList(player);
                    } else {
                        Log.Info(
                            TAG,
                            "Releasing player at index {0} in state {1}",
                            index,
                            player.State);

                        player.Release();
                    }
                } catch (Exception e) {
                    Log.Error(
                        TAG,
                        e,
                        "Exception when releasing media player {0}!",
                        index);
                }

                // The slot gets a fresh player even if releasing the old one threw.
                lock (media_player_pool) {
                    media_player_pool[index] = CreateNewMediaPlayer();
                }
            }
        }

        public void CyclePlayers()
        {
            // Resets the current player, sets up the pool if it never was, then makes the next
            // slot active. For example, with two players index 0 becomes 1 and 1 becomes 0, while
            // with one player the index stays 0.
            ResetActivePlayer();

            if (active_media_player_index < 0)
                SetupMediaPlayerPool();

            active_media_player_index = GetNextMediaPlayerIndex();

            // If the device's buffer percent can be trusted and the newly active player is
            // prepared with its last reported buffer at 100, that value is sent to the listener
            // again for this player.
            if (DeviceHelper.CanTrustMediaPlayerBufferPercent
                && ActiveMediaPlayer.IsPrepared
                && ActiveMediaPlayer.LastReportedBufferedPercent == 100) {

                mp_listener.OnBufferingUpdate(
                    ActiveMediaPlayer,
                    ActiveMediaPlayer.LastReportedBufferedPercent);
            }
        }

        public void RecreateMediaPlayerPool()
        {
            // Every slot is released and replaced under the pool lock, keeping the pool size and
            // active index unchanged. New players pick up the current playback mode and effects
            // engine.
            lock (media_player_pool) {
                for (int i = 0; i < media_player_pool.Count; ++i) {
                    media_player_pool[i].Release();
                    media_player_pool[i] = CreateNewMediaPlayer();
                }
            }
        }

        private void SetupMediaPlayerPool()
        {
            lock (media_player_pool) {
                // Returns early when the pool is already filled, so repeated calls do not grow it.
                if (media_player_pool.Count > 0) {
                    return;
                }
                for (int i = 0; i < pool_size; ++i) {
                    media_player_pool.Add(CreateNewMediaPlayer());
                }
                active_media_player_index = 0;
            }
        }

        private int GetNextMediaPlayerIndex()
        {
            // Wraps at the pool size; from index -1 it gives 0.
            int next_index = active_media_player_index + 1;
            if (next_index == media_player_pool.Count) {
                next_index = 0;
            }
            return next_index;
        }

        public void SetPlaybackMode(AudioPlaybackMode mode, bool recreateMPPool = true)
        {
            // An unchanged mode does nothing. With recreateMPPool false, only players created
            // later get the new mode.
            if (mp_playback_mode != mode) {
                mp_playback_mode = mode;
                if (recreateMPPool) RecreateMediaPlayerPool();
            }
        }

        public bool SetAndPrepareStream(IAudioPlayer player, AudioStream stream, int waitWhileResettingMsec = 0)
        {
            bool prepare_called = false;

            // Must run off the main thread, since it may sleep while waiting.
            Hyena.ThreadAssist.AssertNotInMainThread();

            if (player != null) {

                // Polls every 50 ms while the player is resetting. For example, a wait of 120
                // allows three sleeps (total 50, 100, 150) before the call gives up and returns
                // false. The result is true only once the data source is set and asynchronous
                // preparation has started, and a null player gives false.
                if (waitWhileResettingMsec > 0) {
                    int total_wait = 0;
                    while (player.IsResetting && total_wait < waitWhileResettingMsec) {
                        System.Threading.Thread.Sleep(WAIT_WHILE_RESETTING_INTERVAL);
                        total_wait += WAIT_WHILE_RESETTING_INTERVAL;
                    }

                    if (player.IsResetting && total_wait >= waitWhileResettingMsec) {
                        Log.Error(TAG,
                                  "Timed out while waiting for IAudioPlayer to reset. Waited {0} msec and the player is still in Resetting state",
                                  waitWhileResettingMsec);
                        return false;
                    }
                }

                player.SetDataSource(stream);

                player.PrepareAsync();

                prepare_called = true;
            }

            return prepare_called;
        }

        //---------------------------------------------------------------------------------------------------------------------
        #region Stale Player Code

        private void AddToStaleList(IAudioPlayer player)
        {
            // Only SelbevioMediaPlayer instances are tracked; other player types are ignored here.
            var mp = player as SelbevioMediaPlayer;
            if (mp == null) return;

            // Adding a stale player first resets every player already in the set.
            foreach (var smp in stale_players) {
                smp.Reset();
            }

            // Timestamp in milliseconds since UTC midnight, compared by the timer callback.
            mp.StaleTimestamp = (DateTime.UtcNow.TimeOfDay.TotalMilliseconds);
            stale_players.Add(mp);

            // Schedules a sweep on the main thread after 10000 ms. It releases and removes every
            // stale player older than 9500 ms (10000 minus 500), so one sweep also catches players
            // whose own timer is due within half a second.
            mp.StaleTimeout = Future.ScheduleOnce(TimeSpan.FromMilliseconds(STALE_PLAYER_TIMEOUT_MS), () => {
                var time = (DateTime.UtcNow.TimeOfDay.TotalMilliseconds);
                stale_players.RemoveWhere(mp1 => {
                    if (time - mp1.StaleTimestamp > STALE_PLAYER_TIMEOUT_MS - (5 * 100)) {
                        if (mp1.StaleTimeout != null) mp1.StaleTimeout = null;
                        mp1.Release();
                        return true;
                    }

                    return false;
                });
            }, Hyena.ThreadAssist.ProxyToMain);
        }

        public bool RemoveFromStaleList(IAudioPlayer player)
        {
            // Cancels any pending cleanup timer and drops the player from the set. Returns false
            // for players that are not SelbevioMediaPlayer instances or are not in the set.
            var mp = player as SelbevioMediaPlayer;
            if (mp == null) return false;
            if (mp.StaleTimeout != null) {
                mp.StaleTimeout.Cancel();
                mp.StaleTimeout = null;
            }

            return stale_players.Remove(mp);
        }

        #endregion

        //---------------------------------------------------------------------------------------------------------------------

        private int active_media_player_index = -1;
        /// <summary>
        /// Number of players created when the pool is set up.
        /// </summary>
        private int pool_size;
        private const string TAG = "MediaPlayerManager";
        private bool effects_enabled;
        private IAudioPlayerListener mp_listener;
        private AudioPlaybackMode mp_playback_mode;
        /// <summary>
        /// Also serves as the lock for slot reads and replacements.
        /// </summary>
        private System.Collections.Generic.List<IAudioPlayer> media_player_pool
            = new System.Collections.Generic.List<IAudioPlayer>();

        const int WAIT_WHILE_RESETTING_INTERVAL = 50; //millisec

        private const double STALE_PLAYER_TIMEOUT_MS = 10000.0;

        private System.Collections.Generic.HashSet<SelbevioMediaPlayer> stale_players =
            new System.Collections.Generic.HashSet<SelbevioMediaPlayer>();

        private static Action<Action> mq;
    }
}
