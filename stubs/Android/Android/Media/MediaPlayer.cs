// Stand-in of the Android platform: android.media.MediaPlayer. It plays MP3 from a file or an
// HTTP address: preparing opens the source (a source with a length is read whole, one without,
// a stream, is read as it comes), and a started player decodes it with the NLayer package and
// plays it in real time into the device's speaker-mediaplayer.wav (see Speaker), then tells its
// completion listener. A source that can't be opened or decoded goes to the error listener
// (Prepare throws). Listeners hear on another thread, as from a device's event loop.
using System.IO;
using System.Threading;
using Android.Content;
using Android.Net;
using Android.Runtime;

namespace Android.Media {

	[Register ("android/media/MediaPlayer", DoNotGenerateAcw=true)]
	public class MediaPlayer : Java.Lang.Object {

		enum State { Idle, Initialized, Preparing, Prepared, Started, Paused, Stopped, PlaybackCompleted, Error, End }

		readonly object sync = new object ();
		State state;
		int generation;
		int position;
		int duration;
		Mp3Source decoder;
		Speaker speaker;
		Thread play_thread;
		IOnPreparedListener prepared_listener;
		IOnCompletionListener completion_listener;
		IOnErrorListener error_listener;
		IOnInfoListener info_listener;
		IOnBufferingUpdateListener buffering_listener;
		IOnSeekCompleteListener seek_listener;

		public MediaPlayer ()
		{
			AudioSessionId = AudioManager.NewAudioSessionId ();
		}

		internal string DataSource { get; private set; }

		internal Stream StreamType { get; private set; }

		public virtual int AudioSessionId { get; set; }

		public virtual bool IsPlaying {
			get { return state == State.Started; }
		}

		public virtual int CurrentPosition {
			get {
				var out_ = speaker;
				return position + (out_ == null || decoder == null ? 0 : (int) (out_.PlayedBytes * 1000 / (decoder.SampleRate * 4)));
			}
		}

		internal float LeftVolume { get; private set; } = 1;

		internal float RightVolume { get; private set; } = 1;

		public virtual int Duration {
			get { return duration; }
		}

		public virtual void SetAudioStreamType (Stream streamtype)
		{
			// Only recorded here, where a device also routes the playback and applies that
			// stream's volume.
			StreamType = streamtype;
		}

		public virtual void SetDataSource (string path)
		{
			lock (sync) {
				Expect (State.Idle);
				DataSource = path;
				state = State.Initialized;
			}
		}

		public virtual void SetDataSource (Context context, Uri uri)
		{
			// The Uri becomes a plain path or address, so content URIs, which a device opens
			// through its content resolver, fail here on Prepare.
			SetDataSource (uri.ToString ());
		}

		public virtual void Prepare ()
		{
			lock (sync)
				Expect (State.Initialized, State.Stopped);
			try {
				Open (DataSource);
			} catch (System.Exception e) {
				throw new Java.IO.IOException ("Prepare failed.: status=0x1: " + e.Message);
			}
			lock (sync)
				state = State.Prepared;
		}

		// The decoder over the source; a source with a length (a file, an answer with a
		// Content-Length) is read whole, so its duration is known.
		void Open (string source)
		{
			System.IO.Stream stream;
			if (source.StartsWith ("http://") || source.StartsWith ("https://")) {
				var client = new System.Net.Http.HttpClient ();
				var response = client.GetAsync (source, System.Net.Http.HttpCompletionOption.ResponseHeadersRead).Result;
				response.EnsureSuccessStatusCode ();
				stream = response.Content.ReadAsStreamAsync ().Result;
				if (response.Content.Headers.ContentLength != null) {
					var whole = new MemoryStream ();
					stream.CopyTo (whole);
					whole.Position = 0;
					stream = whole;
				}
			} else {
				stream = File.OpenRead (source.StartsWith ("file://") ? new System.Uri (source).LocalPath : source);
			}
			var mp3 = new Mp3Source (stream);
			lock (sync) {
				decoder = mp3;
				duration = mp3.DurationMsec;
				if (speaker == null)
					speaker = new Speaker ("speaker-mediaplayer", mp3.SampleRate);
				speaker.Volume = (LeftVolume + RightVolume) / 2;
			}
		}

		public virtual void PrepareAsync ()
		{
			int current;
			lock (sync) {
				Expect (State.Initialized, State.Stopped);
				state = State.Preparing;
				current = generation;
			}
			var source = DataSource;
			// The listeners run on a pool thread here, where a device calls them on the looper of
			// the thread that created the player, usually the main thread.
			ThreadPool.QueueUserWorkItem (_ => {
				IOnPreparedListener l;
				try {
					Open (source);
				} catch (System.Exception) {
					IOnErrorListener e;
					lock (sync) {
						if (state != State.Preparing || generation != current)
							return;
						state = State.Error;
						e = error_listener;
					}
					if (e == null || !e.OnError (this, MediaError.Unknown, -1004))
						completion_listener?.OnCompletion (this);
					return;
				}
				lock (sync) {
					if (state != State.Preparing || generation != current)
						return;
					state = State.Prepared;
					l = prepared_listener;
				}
				if (l != null)
					l.OnPrepared (this);
			});
		}

		public virtual void Start ()
		{
			lock (sync) {
				Expect (State.Prepared, State.Started, State.Paused, State.PlaybackCompleted);
				if (state == State.PlaybackCompleted) {
					decoder.Seek (0);
					position = 0;
					speaker.Flush ();
				}
				state = State.Started;
				speaker.Play ();
				if (play_thread == null) {
					play_thread = new Thread (PlayLoop) { IsBackground = true, Name = "MediaPlayer" };
					play_thread.Start (generation);
				}
			}
		}

		// Decodes the source into the speaker, as fast as it plays; at its end, once all is
		// played, the completion listener hears it.
		void PlayLoop (object started)
		{
			int current = (int) started;
			var samples = new float [4608];
			var pcm = new byte [samples.Length * 4];
			try {
				while (true) {
					Mp3Source mp3;
					Speaker out_;
					lock (sync) {
						if (generation != current || state == State.Stopped)
							return;
						mp3 = decoder;
						out_ = speaker;
					}
					int count = mp3.ReadSamples (samples);
					if (count <= 0)
						break;
					int bytes = 0;
					for (int i = 0; i < count; i++) {
						short value = (short) System.Math.Max (short.MinValue, System.Math.Min (short.MaxValue, samples [i] * 32767f));
						for (int copies = mp3.Channels == 1 ? 2 : 1; copies > 0; copies--) {
							pcm [bytes++] = (byte) value;
							pcm [bytes++] = (byte) (value >> 8);
						}
					}
					out_.Write (pcm, 0, bytes);
				}
				while (speaker.QueuedBytes > 0) {
					lock (sync)
						if (generation != current || state == State.Stopped)
							return;
					Thread.Sleep (10);
				}
			} catch (System.Exception) {
				IOnErrorListener e;
				lock (sync) {
					if (generation != current)
						return;
					state = State.Error;
					play_thread = null;
					e = error_listener;
				}
				if (e == null || !e.OnError (this, MediaError.Unknown, -1004))
					completion_listener?.OnCompletion (this);
				return;
			}
			IOnCompletionListener l;
			lock (sync) {
				if (generation != current)
					return;
				play_thread = null;
				state = State.PlaybackCompleted;
				l = completion_listener;
			}
			if (l != null)
				l.OnCompletion (this);
		}

		public virtual void Pause ()
		{
			lock (sync) {
				Expect (State.Started, State.Paused);
				state = State.Paused;
				speaker.Pause ();
			}
		}

		public virtual void Stop ()
		{
			lock (sync) {
				Expect (State.Prepared, State.Started, State.Paused, State.Stopped, State.PlaybackCompleted);
				state = State.Stopped;
				StopPlaying ();
			}
		}

		// Ends the play thread and drops what it queued.
		void StopPlaying ()
		{
			generation++;
			play_thread = null;
			if (speaker != null) {
				speaker.Pause ();
				speaker.Flush ();
			}
		}

		public virtual void SeekTo (int msec)
		{
			int current;
			lock (sync) {
				Expect (State.Prepared, State.Started, State.Paused, State.PlaybackCompleted);
				position = System.Math.Max (0, msec);
				if (decoder != null)
					decoder.Seek (position);
				if (speaker != null)
					speaker.Flush ();
				current = generation;
			}
			ThreadPool.QueueUserWorkItem (_ => {
				IOnSeekCompleteListener l;
				lock (sync) {
					if (generation != current)
						return;
					l = seek_listener;
				}
				if (l != null)
					l.OnSeekComplete (this);
			});
		}

		public virtual void SetVolume (float leftVolume, float rightVolume)
		{
			LeftVolume = leftVolume;
			RightVolume = rightVolume;
			// Both channels get one average volume, where a device applies each gain to its own
			// channel.
			if (speaker != null)
				speaker.Volume = (leftVolume + rightVolume) / 2;
		}

		public virtual void Reset ()
		{
			lock (sync) {
				StopPlaying ();
				position = 0;
				duration = 0;
				decoder = null;
				DataSource = null;
				state = State.Idle;
			}
		}

		public virtual void Release ()
		{
			lock (sync) {
				StopPlaying ();
				if (speaker != null)
					speaker.Release ();
				speaker = null;
				decoder = null;
				state = State.End;
				prepared_listener = null;
				completion_listener = null;
				error_listener = null;
				info_listener = null;
				buffering_listener = null;
				seek_listener = null;
			}
		}

		void Expect (params State [] allowed)
		{
			if (System.Array.IndexOf (allowed, state) < 0)
				throw new Java.Lang.IllegalStateException ();
		}

		public virtual void SetOnPreparedListener (IOnPreparedListener listener)
		{
			prepared_listener = listener;
		}

		public virtual void SetOnCompletionListener (IOnCompletionListener listener)
		{
			completion_listener = listener;
		}

		public virtual void SetOnErrorListener (IOnErrorListener listener)
		{
			error_listener = listener;
		}

		public virtual void SetOnInfoListener (IOnInfoListener listener)
		{
			// Kept but never called here, where a device reports buffering and other events
			// through it.
			info_listener = listener;
		}

		public virtual void SetOnBufferingUpdateListener (IOnBufferingUpdateListener listener)
		{
			// Kept but never called here, where a device reports a stream's download progress
			// through it.
			buffering_listener = listener;
		}

		public virtual void SetOnSeekCompleteListener (IOnSeekCompleteListener listener)
		{
			seek_listener = listener;
		}

		public interface IOnPreparedListener : IJavaObject {
			void OnPrepared (MediaPlayer mp);
		}

		public interface IOnCompletionListener : IJavaObject {
			void OnCompletion (MediaPlayer mp);
		}

		public interface IOnErrorListener : IJavaObject {
			bool OnError (MediaPlayer mp, MediaError what, int extra);
		}

		public interface IOnInfoListener : IJavaObject {
			bool OnInfo (MediaPlayer mp, MediaInfo what, int extra);
		}

		public interface IOnBufferingUpdateListener : IJavaObject {
			void OnBufferingUpdate (MediaPlayer mp, int percent);
		}

		public interface IOnSeekCompleteListener : IJavaObject {
			void OnSeekComplete (MediaPlayer mp);
		}
	}
}
