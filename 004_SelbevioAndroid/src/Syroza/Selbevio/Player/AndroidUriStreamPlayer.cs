/*
 * Plays an audio stream from a URI through Android's MediaPlayer. PlayFromUri builds a fresh
 * MediaPlayer, wires the nested listener to it and starts asynchronous preparation; when
 * preparation ends the listener clears the shared is_media_player_preparing flag and calls Play.
 * Completion and errors tear the player down and then raise PlaybackCompleted or PlaybackFailed. A
 * SimpleTimer, started and stopped with playback, drives PositionChanged, and HandleAudioFocus
 * pauses on focus loss and resumes when focus returns.
 */
using System;
using Hyena;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Java.Lang;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Player
{
    public class AndroidUriStreamPlayer : IUriStreamPlayer
    {
        /// <summary>
        /// One listener instance serves all three callbacks for every MediaPlayer this class
        /// creates, and it reaches into the owning player's private state.
        /// </summary>
        private class UriStreamMediaPlayerListener : Java.Lang.Object, MediaPlayer.IOnPreparedListener, MediaPlayer.IOnCompletionListener, MediaPlayer.IOnErrorListener
        {
            private AndroidUriStreamPlayer stream_player;

            public UriStreamMediaPlayerListener(AndroidUriStreamPlayer streamPlayer)
            {
                stream_player = streamPlayer;
            }

            public void OnPrepared(MediaPlayer mp) 
            {
                // The flag must be cleared before Play, since Play returns without starting while
                // it is set.
                stream_player.is_media_player_preparing = false;
                stream_player.Play();
            }

            public void OnCompletion (MediaPlayer mp) 
            {
                stream_player.OnPlaybackCompleted();
            }

            public bool OnError (MediaPlayer mp, MediaError what, int extra) 
            {
                Log.Error (TAG, "MediaPlayer.IOnErrorListener: Error raised(what={0}, extra={1}", what, extra);
                stream_player.OnPlaybackError(what, extra);
                // Returning true tells MediaPlayer the error was handled, so it does not also call
                // OnCompletion.
                return true;
            }
        }

        private const string TAG = "AndroidUriStreamPlayer";

        private MediaPlayer media_player;
        private bool is_media_player_preparing;
        private UriStreamMediaPlayerListener media_player_listener;
        /// <summary>
        /// Set only when a focus loss paused active playback, so a later focus gain resumes that
        /// playback but does not start one that was already paused.
        /// </summary>
        private bool stream_needs_resume;
        private SimpleTimer timer = new SimpleTimer ();

        public AndroidUriStreamPlayer ()
        {
            media_player_listener = new UriStreamMediaPlayerListener (this);
        }
        
        public void HandleAudioFocus(global::Selbevio.Android.Player.SelbevioAudioFocus newFocus)
        {
            // A focus gain resumes only if an earlier focus loss paused playback; otherwise
            // nothing happens unless playing, and both duck and no-duck losses pause rather than
            // lower the volume.
            if (newFocus == global::Selbevio.Android.Player.SelbevioAudioFocus.Focused && stream_needs_resume)
            {
                stream_needs_resume = false;
                Play();
            }
            else if (IsPlaying)
            {
                if (newFocus == global::Selbevio.Android.Player.SelbevioAudioFocus.NoFocusCanDuck || newFocus == global::Selbevio.Android.Player.SelbevioAudioFocus.NoFocusNoDuck)
                {
                    stream_needs_resume = true;
                    Pause();
                }
            }
        }

        #region IPlayer
        
        public event EventHandler PlaybackCompleted;
        public event EventHandler<UriStreamPlayerFailedEventArgs> PlaybackFailed;
        public event EventHandler StatusChanged;

        public event EventHandler PositionChanged
        {
            add { timer.OnTick += value; }
            remove { timer.OnTick -= value; }
        }

        #endregion

        #region IUriStreamPlayer
        
        public void PlayFromUri(System.Uri uri)
        {
            // Calls made while playing or preparing are ignored, so switching streams needs a
            // Pause first; a paused player reports IsPlaying false and is replaced.
            if (IsPlaying || is_media_player_preparing) 
            {
                return;
            }

            DestroyMediaPlayer();
            media_player = new MediaPlayer();
            media_player.SetOnPreparedListener(media_player_listener);
            media_player.SetOnCompletionListener(media_player_listener);
            media_player.SetOnErrorListener(media_player_listener);
            
            // Set before SetDataSource so that Play or Pause calls arriving before OnPrepared are
            // ignored.
            is_media_player_preparing = true;
            
            try
            {
                media_player.SetDataSource(global::Selbevio.Android.Application.Instance, global::Android.Net.Uri.Parse(uri.ToString()));
                media_player.PrepareAsync();
            }
            catch
            {
                // Tearing down on failure also clears the preparing flag, which would otherwise
                // block every later PlayFromUri; the exception then goes on to the caller.
                DestroyMediaPlayer();
                throw;
            }
        }
        
        public void Play()
        {
            if (is_media_player_preparing) 
            {
                Hyena.Log.Warning (TAG, "Play() called while media player preparing");
                return;
            }

            if (media_player != null) 
            {
                media_player.Start();
            }
            timer.Start();
            OnStatusChanged();
        }
        
        public void Pause() 
        {
            if (is_media_player_preparing) 
            {
                Hyena.Log.Warning (TAG, "Pause() called while media player preparing");
                return;
            }
            
            if (media_player != null) 
            {
                media_player.Pause();
            }
            timer.Stop();
            OnStatusChanged();
        }
        
        public TimeSpan Duration
        {
            // MediaPlayer has no valid duration or position before preparation finishes, so both
            // read zero until then; values are milliseconds, e.g. 90500 becomes 00:01:30.5.
            get { return media_player != null && !is_media_player_preparing ? TimeSpan.FromMilliseconds (media_player.Duration) : TimeSpan.Zero; }
        }
        
        public TimeSpan Position 
        {
            get { return media_player != null && !is_media_player_preparing ? TimeSpan.FromMilliseconds (media_player.CurrentPosition) : TimeSpan.Zero; }
        }

        #endregion

        private void DestroyMediaPlayer() 
        {
            // Release frees the native player before Dispose drops the managed wrapper;
            // StatusChanged fires even when there was no player, as on the first PlayFromUri.
            is_media_player_preparing = false;
            if (media_player != null) 
            {
                media_player.Release();
                media_player.Dispose();
            }
            
            media_player = null;
            timer.Stop();
            OnStatusChanged();
        }

        private void OnPlaybackCompleted() 
        {
            // The player is torn down before handlers run, so a handler can start a new stream
            // with PlayFromUri without being stopped by the busy check.
            DestroyMediaPlayer();
            if (PlaybackCompleted != null) 
            {
                PlaybackCompleted(this, EventArgs.Empty);
            }
        }

        private void OnPlaybackError(MediaError what, int extra) 
        {
            DestroyMediaPlayer();
            if (PlaybackFailed != null) 
            {
                // The MediaError name becomes ErrorType and the extra code goes into the message,
                // e.g. extra -1004 gives "Extra: -1004".
                PlaybackFailed(this, new UriStreamPlayerFailedEventArgs() { ErrorType = what.ToString (), ErrorMessage = "Extra: " + extra });
            }
        }

        private void OnStatusChanged()
        {
            if (StatusChanged != null) 
            {
                StatusChanged(this, EventArgs.Empty);
            }
        }

        public bool IsPlaying
        {
            get { return media_player != null && media_player.IsPlaying; }
        }
    }
}
