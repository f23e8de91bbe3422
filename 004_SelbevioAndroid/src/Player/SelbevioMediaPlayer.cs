using System;
using System.Threading;
using Android.Media;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Net.Secret;
using Hyena;

namespace Selbevio.Android.Player
{
	/// <summary>
	/// Wraps the system MediaPlayer, which plays the stream through a local HTTP proxy and reports
	/// its own events to one Listener.
	/// </summary>
	internal class SelbevioMediaPlayer : MediaPlayer, IAudioPlayer, 
		MediaPlayer.IOnCompletionListener, 
		MediaPlayer.IOnPreparedListener, 
		MediaPlayer.IOnSeekCompleteListener, 
		MediaPlayer.IOnBufferingUpdateListener, 
		MediaPlayer.IOnInfoListener, 
		MediaPlayer.IOnErrorListener
		{
		Uri proxy_uri;
		int last_percent;
        
        /// <summary>
        /// Registers itself for every MediaPlayer event so each one can update State before it
        /// reaches Listener.
        /// </summary>
        public SelbevioMediaPlayer()
        {
			// Call the MediaPlayer setters directly to prevent recursive call to
			// our overridden setters.
			base.SetOnCompletionListener (this);
			base.SetOnPreparedListener (this);
			base.SetOnSeekCompleteListener (this);
			base.SetOnBufferingUpdateListener (this);
			base.SetOnInfoListener (this);
			base.SetOnErrorListener (this);

			State = AudioPlayerState.Reset;
        }

		/// <summary>
		/// The IAudioPlayer.Listener
		/// </summary>
		public IAudioPlayerListener Listener { get; set; }

		/// <summary>
		/// Gets the primary audio stream set via SetDataSource.
		/// </summary>
		public AudioStream Stream { get; private set; }

		/// <summary>
		/// The IAudioPlayer.State
		/// </summary>
		public AudioPlayerState State { get; private set; }

		/// <summary>
		/// The IAudioPlayer.StaleTimestamp
		/// </summary>
		public double StaleTimestamp { get; set; }

		/// <summary>
		/// The IAudioPlayer.StaleTimeout
		/// </summary>
		public ICancelable StaleTimeout { get; set; }

		/// <summary>
		/// IAudioPlayer.SupportsGaplessPlayback
		/// </summary>
		public bool SupportsGaplessPlayback { get { return false; } }

		/// <summary>
		/// IAudioPlayer.StreamQuality
		/// </summary>
		public string StreamQuality { get { return "unknown"; } }

		/// <summary>
		/// IAudioPlayer.PlaybackMode
		/// </summary>
		public AudioPlaybackMode PlaybackMode { get { return AudioPlaybackMode.RemoteStreaming; } }

		/// <summary>
		/// IAudioPlayer is currently being setup
		/// </summary>
		public bool IsPreparing { get { return State == AudioPlayerState.Preparing; } }

		/// <summary>
		/// IAudioPlayer is ready to Play, Pause, or Stop playback.
		/// </summary>
		public bool IsPrepared { get { return State == AudioPlayerState.Prepared; } }

		/// <summary>
		/// IAudioPlayer is currently being Reset.
		/// </summary>
		public bool IsResetting { get { return State == AudioPlayerState.Resetting; } }
		/// IAudioPlayer is Reset, and is not playing.
		public bool IsReset { get { return State == AudioPlayerState.Reset; } }

		/// <summary>
		/// IAudioPlayer has stopped playback due to the the playback completing
		/// </summary>
		public bool IsCompleted { get { return State == AudioPlayerState.Completed; } }

		/// <summary>
		/// IAudioPlayer SessionId for Android Equalize and other effect adjustments.
		/// </summary>
		public int SessionId { get { return AudioSessionId; } }

		/// <summary>
		/// Sets the data source (AudioStream) to use for playback.
		/// </summary>
		public void SetDataSource(AudioStream stream)
		{
			Stream = stream;
			// The proxy serves the stream over a local URI that MediaPlayer can open; Reset and
			// Release deregister it.
			proxy_uri = AudioStreamHttpProxy.Instance.RegisterStream (stream, false);
			SetAudioStreamType (global::Android.Media.Stream.Music);
			SetDataSource (proxy_uri.AbsoluteUri);
		}

		/// <summary>
		/// Sets the next data source (AudioStream) to use for gapless playback preload.
		/// </summary>
		public void SetNextDataSource(AudioStream stream)
		{
		}

		public override void PrepareAsync ()
		{
			State = AudioPlayerState.Preparing;

			if (Stream != null) {
				// Keeps the stream open while MediaPlayer buffers during preparation; OnPrepared
				// turns it off again.
				Stream.KeepAlive = true;
			}

			base.PrepareAsync ();
		}

		public override void Prepare ()
		{
			State = AudioPlayerState.Preparing;

			base.Prepare ();

			State = AudioPlayerState.Prepared;
		}

		public override void Reset ()
		{
			State = AudioPlayerState.Resetting;
         
			if (Stream != null && Stream.KeepAlive) {
				Stream.KeepAlive = false;
			}

			base.Reset ();

			// Copy to a local before the null check so the value checked is the value
			// deregistered.
			var url = proxy_uri;
			if (url != null)
				AudioStreamHttpProxy.Instance.DeregisterStream (url);

			Stream = null;
			proxy_uri = null;

			// Clears the value so a repeated 100 from the next track is still reported once.
			Interlocked.Exchange (ref last_percent, 0);

			State = AudioPlayerState.Reset;
		}
        
		public override void Release ()
		{
			if (Stream != null && Stream.KeepAlive) {
				Stream.KeepAlive = false;
			}
            
			var url = proxy_uri;
			if (url != null) {
				AudioStreamHttpProxy.Instance.DeregisterStream (url);
			}

			// Listener hears OnReleased only after the native player is freed.
			base.Release();

			var l = Listener;
			if (l != null) { 
				l.OnReleased (this);
			}
		}

		// MediaPlayer listener overrides:
		void MediaPlayer.IOnCompletionListener.OnCompletion (MediaPlayer player)
		{
			State = AudioPlayerState.Completed;

			var l = Listener;
			if (l != null) {
				l.OnCompletion (player as IAudioPlayer);
			}
		}

		void MediaPlayer.IOnPreparedListener.OnPrepared (MediaPlayer player)
		{
			State = AudioPlayerState.Prepared;

			if (Stream != null) {
				Stream.KeepAlive = false;
			}

			var l = Listener;
			if (l != null) {
				l.OnPrepared (player as  IAudioPlayer);
			}
		}

		void MediaPlayer.IOnSeekCompleteListener.OnSeekComplete (MediaPlayer player)
		{
			var l = Listener;
			if (l != null) {
				l.OnSeekComplete (player as IAudioPlayer);
			}
		}			

		/// <summary>
		/// Exchanging the field with its own value is an atomic read.
		/// </summary>
		public int LastReportedBufferedPercent { get { return Interlocked.Exchange (ref last_percent, last_percent); } }

		void MediaPlayer.IOnBufferingUpdateListener.OnBufferingUpdate (MediaPlayer player, int percent)
		{
			// Only report 100 once. MediaPlayer seems to report it multiple times over long tracks.
			if (Interlocked.Exchange (ref last_percent, percent) == 100 && percent == 100) {
				return;
			}

			var l = Listener;
			if (l != null) {
				l.OnBufferingUpdate (player as IAudioPlayer, percent);
			}
		}

		bool MediaPlayer.IOnInfoListener.OnInfo (MediaPlayer player, MediaInfo what, int extra)
		{
			var l = Listener;
			if (l != null) {
				return l.OnInfo (player as IAudioPlayer, new SelbevioMediaInfo (what, extra));
			}

			return false;
		}

		bool MediaPlayer.IOnErrorListener.OnError (MediaPlayer player, MediaError error, int what)
		{
			// State goes to Error even when no Listener is set, and false is returned to the
			// platform then.
			State = AudioPlayerState.Error;

			var l = Listener;
			if (l != null) {
				return l.OnError (player as IAudioPlayer, new SelbevioMediaError (error, what));
			}

			return false;
		}

		// Prevent recursive callbacks since we are implementing Media Player listeners ourselves.
		public override void SetOnCompletionListener(IOnCompletionListener listener) { throw new InvalidOperationException ("MediaPlayer listeners are not overridable"); }
		public override void SetOnPreparedListener(IOnPreparedListener listener) { throw new InvalidOperationException ("MediaPlayer listeners are not overridable"); }
		public override void SetOnSeekCompleteListener(IOnSeekCompleteListener listener) { throw new InvalidOperationException ("MediaPlayer listeners are not overridable"); }
		public override void SetOnBufferingUpdateListener(IOnBufferingUpdateListener listener) { throw new InvalidOperationException ("MediaPlayer listeners are not overridable"); }
		public override void SetOnInfoListener(IOnInfoListener listener) { throw new InvalidOperationException ("MediaPlayer listeners are not overridable"); }
		public override void SetOnErrorListener(IOnErrorListener listener) { throw new InvalidOperationException ("MediaPlayer listeners are not overridable"); }        
    }
}
