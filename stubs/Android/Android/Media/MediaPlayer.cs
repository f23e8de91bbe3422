// Stand-in of the Android platform: android.media.MediaPlayer. It keeps its state, source and
// listeners but plays nothing: preparing and seeking end at once (their listeners hear it on
// another thread, as from a device's event loop), and a started player stays where it is and
// never completes.
using System.Threading;
using Android.Content;
using Android.Net;
using Android.Runtime;

namespace Android.Media {

	[Register ("android/media/MediaPlayer", DoNotGenerateAcw=true)]
	public class MediaPlayer : Java.Lang.Object {

		enum State { Idle, Initialized, Preparing, Prepared, Started, Paused, Stopped, End }

		readonly object sync = new object ();
		State state;
		int generation;
		int position;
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
			get { return position; }
		}

		internal float LeftVolume { get; private set; } = 1;

		internal float RightVolume { get; private set; } = 1;

		public virtual int Duration {
			get { return 0; }
		}

		public virtual void SetAudioStreamType (Stream streamtype)
		{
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
			SetDataSource (uri.ToString ());
		}

		public virtual void Prepare ()
		{
			lock (sync) {
				Expect (State.Initialized, State.Stopped);
				state = State.Prepared;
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
			ThreadPool.QueueUserWorkItem (_ => {
				IOnPreparedListener l;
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
				Expect (State.Prepared, State.Started, State.Paused);
				state = State.Started;
			}
		}

		public virtual void Pause ()
		{
			lock (sync) {
				Expect (State.Started, State.Paused);
				state = State.Paused;
			}
		}

		public virtual void Stop ()
		{
			lock (sync) {
				Expect (State.Prepared, State.Started, State.Paused, State.Stopped);
				state = State.Stopped;
			}
		}

		public virtual void SeekTo (int msec)
		{
			int current;
			lock (sync) {
				Expect (State.Prepared, State.Started, State.Paused);
				position = System.Math.Max (0, msec);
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
		}

		public virtual void Reset ()
		{
			lock (sync) {
				generation++;
				position = 0;
				DataSource = null;
				state = State.Idle;
			}
		}

		public virtual void Release ()
		{
			lock (sync) {
				generation++;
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
			info_listener = listener;
		}

		public virtual void SetOnBufferingUpdateListener (IOnBufferingUpdateListener listener)
		{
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
