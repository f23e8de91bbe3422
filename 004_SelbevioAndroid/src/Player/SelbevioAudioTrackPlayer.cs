/*
 * Plays 16-bit stereo PCM through an Android AudioTrack in streaming mode, behind the
 * SelbevioAudioPlayer hooks. The constructor sizes the buffer and starts the track, and Write then
 * queues data, counts the bytes and blocks on a reset event while paused. The end of a track is a
 * frame marker set by SetTrackEndMarker or WriteEOT, which the nested listener turns into an
 * OnCompletion call.
 */
using System;
using System.Threading;
using Android.Media;

namespace Selbevio.Android.Player
{
	internal class SelbevioAudioTrackPlayer : SelbevioAudioPlayer
	{
		const string TAG = "SelbevioAudioTrackPlayer";
		const int DEFAULT_SAMPLING_RATE = 44100;
		const int DEFAULT_BUFFER_SIZE = DEFAULT_SAMPLING_RATE;

		AudioTrack audio_track;
		ManualResetEvent wait;
		int bytes_written;

		public SelbevioAudioTrackPlayer(int samplingRateHz = DEFAULT_SAMPLING_RATE, int bufferSizeFrames = 0)
		{
			// Starts signaled, so Write does not block until PauseAudio resets it.
			wait = new ManualResetEvent (true);

			// http://developer.android.com/reference/android/media/AudioTrack.html#getMinBufferSize(int, int, int)
			int min_buffer_size = AudioTrack.GetMinBufferSize (samplingRateHz, ChannelOut.Stereo, Encoding.Pcm16bit);

			// http://developer.android.com/reference/android/media/AudioTrack.html#AudioTrack(int, int, int, int, int, int)
			if (ToStatusCode (min_buffer_size) == AudioStatusCode.ErrorBadValue
			    || ToStatusCode (min_buffer_size) == AudioStatusCode.Error) {
				min_buffer_size = DEFAULT_BUFFER_SIZE;
			} else {
				min_buffer_size *= 4;
			}

			// Round down to a multiple of the caller provided buffer size in number of frames (if provided).
			if (bufferSizeFrames > 0) {
				// For example, a 3528-byte minimum becomes 14112, and with 512 frames 14112 % 512
				// = 288 is cut, leaving 13824.
				min_buffer_size = min_buffer_size - (min_buffer_size % bufferSizeFrames);
			}

			Hyena.Log.Info (TAG, "Creating AudioTrack with sampling rate of {0} Hz, and buffer size of {1} bytes",
				samplingRateHz, min_buffer_size);

			audio_track = new AudioTrack (
				global::Android.Media.Stream.Music,
				samplingRateHz,
				ChannelConfiguration.Stereo,
				Encoding.Pcm16bit,
				min_buffer_size,
				AudioTrackMode.Stream
			);

			// The listener holds this player so that a reached marker can call OnCompletion;
			// playback starts right away, and Write feeds the running track.
			audio_track.SetPlaybackPositionUpdateListener (new PlaybackPositionUpdateListener (this));
			audio_track.Play ();
		}

		~SelbevioAudioTrackPlayer() 
		{
			audio_track.Release ();
		}

		/// <summary>
		/// Maps TrackStatus codes onto AudioStatusCode; any other value, such as a positive size,
		/// yields Unknown.
		/// </summary>
		AudioStatusCode ToStatusCode(int value) 
		{
			var ret = AudioStatusCode.Unknown;
			var code = (TrackStatus) value;

			switch (code)
			{
			case TrackStatus.ErrorInvalidOperation:
				ret = AudioStatusCode.ErrorInvalidOperation;
				break;
			case TrackStatus.ErrorBadValue:
				ret = AudioStatusCode.ErrorBadValue;
				break;
			case TrackStatus.Error:
				ret = AudioStatusCode.Error;
				break;
			case TrackStatus.Success:
				ret = AudioStatusCode.Success;
				break;
			}

			return ret;
		}

		protected override int Write (byte [] audioData, int offsetInBytes, int sizeInBytes)
		{
			int written = audio_track.Write (audioData, offsetInBytes, sizeInBytes);

			if (written != sizeInBytes) {
				Hyena.Log.Error (TAG, "{0} bytes written to AudioTrack but requested {1} bytes", written, sizeInBytes);
			}

			bytes_written += written;

			// Blocks the writing thread while paused, so no more data is queued until PlayAudio,
			// StopAudio, FlushAudio or ReleaseAudio sets the event.
			wait.WaitOne ();

			return written;
		}

		/// <summary>
		/// Each stereo 16-bit frame is 4 bytes, so 176400 bytes written since the last
		/// SetTrackEndMarker put the marker at frame 44100.
		/// </summary>
		protected override void WriteEOT()
		{
			// OnCompletion will get raised when playhead position is at end of the track
			int end_marker_position = bytes_written / 4;

			Hyena.Log.Info (TAG, "WriteEOT: Setting end marker to frame {0}", end_marker_position);

			if (audio_track.SetNotificationMarkerPosition (end_marker_position) != TrackStatus.Success) {
				Hyena.Log.Error (TAG, "Unable to set track end marker at frame {0}", end_marker_position);
			}
		}

		protected override AudioStatusCode SetPlaybackRate (int sampleRateInHz)
		{
			return ToStatusCode (audio_track.SetPlaybackRate (sampleRateInHz));
		}

		protected override void PrepareAudio ()
		{
			// No-op for AudioTrack.
		}

		protected override void PlayAudio ()
		{
			wait.Set ();
			audio_track.Play ();
		}

		protected override void PauseAudio ()
		{
			// Resetting the event makes the next Write block after its data is handed to the
			// paused track.
			wait.Reset ();
			audio_track.Pause ();
		}

		protected override void StopAudio ()
		{
			wait.Set ();
			audio_track.Pause (); // Required to stop immediately.
			audio_track.Flush(); // Required to remove audio still in buffer after pause.
		}

		protected override void FlushAudio (bool dueToSeek = false)
		{
			wait.Set ();
			audio_track.Flush ();
		}

		protected override void ReleaseAudio()
		{
			wait.Set ();
		}

		protected override void SetTrackEndMarker(int msec)
		{
			// Restarts the byte count so that WriteEOT measures only the data written for this
			// track.
			bytes_written = 0;

			// Converts milliseconds to frames at the track's rate: 2500 ms at 44100 Hz gives
			// 110250; zero or negative durations use frame 1.
			int end_marker_position = (msec > 0) ? Convert.ToInt32(msec * (audio_track.SampleRate/1000.0d)) : 1;

			Hyena.Log.Info (TAG, "SetTrackEndMarker: Setting end marker to frame {0}", end_marker_position);

			var status = audio_track.SetNotificationMarkerPosition (end_marker_position);

			if (status != TrackStatus.Success) {
				Hyena.Log.Error (TAG, "Unable to set track end marker at frame {0}, error code is {1}", end_marker_position, status);
			}
		}

		public override void SetVolume(float left, float right)
		{
			audio_track.SetStereoVolume (left, right);
		}

		public override int CurrentPosition 
		{
			// Integer division of head frames by the sample rate gives whole seconds, so 66150
			// frames at 44100 Hz count as 1000 ms before the seek and track offsets are applied.
			get { return this.LastSeekOffsetMsec + ((audio_track.PlaybackHeadPosition / audio_track.SampleRate * 1000) - this.CurrTrackOffsetMsec); }
		}

		public override int SessionId
		{ 
			get { return audio_track.AudioSessionId; }
		}

		// Notification for when playback head is at defined end of track.
		class PlaybackPositionUpdateListener : Java.Lang.Object, AudioTrack.IOnPlaybackPositionUpdateListener
		{
			SelbevioAudioTrackPlayer player;

			public PlaybackPositionUpdateListener(SelbevioAudioTrackPlayer player) 
			{
				this.player = player;
			}

			#region AudioTrack.IOnPlaybackPositionUpdateListener implementation
			/// <summary>
			/// Fires when the playback head reaches the frame set by SetTrackEndMarker or WriteEOT.
			/// </summary>
			public void OnMarkerReached (AudioTrack audioTrack)
			{
				this.player.OnCompletion ();
			}

			public void OnPeriodicNotification (AudioTrack audioTrack)
			{
				// no-op
			}
			#endregion
		}
	}
}
