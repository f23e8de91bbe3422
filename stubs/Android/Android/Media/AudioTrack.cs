// Stand-in of the Android platform: android.media.AudioTrack. The 16-bit stereo PCM written to
// it is played in real time into the device's speaker-audiotrack.wav (see Speaker); writing
// blocks while its queue is full. The head follows what was played since the last flush, and the
// marker listener hears when it passes the marker.
using Android.Runtime;

namespace Android.Media {

	[Register ("android/media/AudioTrack", DoNotGenerateAcw=true)]
	public class AudioTrack : Java.Lang.Object {

		const int MinSampleRate = 4000;
		const int MaxSampleRate = 192000;

		readonly Speaker speaker;
		IOnPlaybackPositionUpdateListener listener;
		int marker_position;
		bool marker_pending;
		int playback_rate;
		bool released;

		public AudioTrack (Stream streamType, int sampleRateInHz, ChannelConfiguration channelConfig, Encoding audioFormat, int bufferSizeInBytes, AudioTrackMode mode)
		{
			if (sampleRateInHz < MinSampleRate || sampleRateInHz > MaxSampleRate)
				throw new Java.Lang.IllegalArgumentException (sampleRateInHz + "Hz is not a supported sample rate.");
			if (bufferSizeInBytes <= 0 || bufferSizeInBytes % 4 != 0)
				throw new Java.Lang.IllegalArgumentException ("Invalid audio buffer size.");
			SampleRate = playback_rate = sampleRateInHz;
			AudioSessionId = AudioManager.NewAudioSessionId ();
			speaker = new Speaker ("speaker-audiotrack", sampleRateInHz);
			speaker.Played += OnPlayed;
		}

		void OnPlayed (long bytes)
		{
			var l = listener;
			if (marker_pending && bytes / 4 >= marker_position && l != null) {
				marker_pending = false;
				l.OnMarkerReached (this);
			}
		}

		public virtual int SampleRate { get; private set; }

		public virtual int AudioSessionId { get; private set; }

		public virtual int PlaybackHeadPosition {
			get { return (int) (speaker.PlayedBytes / 4); }
		}

		// The smallest buffer for two periods of the output mixer, or ErrorBadValue for a rate
		// or encoding a device refuses.
		public static int GetMinBufferSize (int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat)
		{
			// Only 16-bit stereo is accepted here, whereas a device also sizes buffers for mono
			// and 8-bit PCM.
			if (sampleRateInHz < MinSampleRate || sampleRateInHz > MaxSampleRate || audioFormat != Encoding.Pcm16bit || channelConfig != ChannelOut.Stereo)
				return (int) TrackStatus.ErrorBadValue;
			int frames = 2 * AudioManager.OutputFramesPerBuffer * sampleRateInHz / AudioManager.OutputSampleRate;
			return frames * 4;
		}

		public virtual void Play ()
		{
			CheckNotReleased ();
			speaker.Play ();
		}

		public virtual void Pause ()
		{
			CheckNotReleased ();
			speaker.Pause ();
		}

		public virtual void Flush ()
		{
			speaker.Flush ();
		}

		public virtual void Release ()
		{
			released = true;
			speaker.Release ();
		}

		public virtual int Write (byte [] audioData, int offsetInBytes, int sizeInBytes)
		{
			if (released)
				return (int) TrackStatus.ErrorInvalidOperation;
			if (audioData == null || offsetInBytes < 0 || sizeInBytes < 0 || offsetInBytes + sizeInBytes > audioData.Length)
				return (int) TrackStatus.ErrorBadValue;
			return speaker.Write (audioData, offsetInBytes, sizeInBytes);
		}

		public virtual TrackStatus SetNotificationMarkerPosition (int markerInFrames)
		{
			if (released)
				return TrackStatus.ErrorInvalidOperation;
			marker_position = markerInFrames;
			marker_pending = true;
			return TrackStatus.Success;
		}

		public virtual void SetPlaybackPositionUpdateListener (IOnPlaybackPositionUpdateListener listener)
		{
			this.listener = listener;
		}

		public virtual int SetPlaybackRate (int sampleRateInHz)
		{
			if (released)
				return (int) TrackStatus.ErrorInvalidOperation;
			if (sampleRateInHz <= 0 || sampleRateInHz > 2 * MaxSampleRate)
				return (int) TrackStatus.ErrorBadValue;
			// The rate is only stored: the speaker keeps playing at the track's sample rate, where
			// a device changes playback speed and pitch.
			playback_rate = sampleRateInHz;
			return (int) TrackStatus.Success;
		}

		public virtual TrackStatus SetStereoVolume (float leftGain, float rightGain)
		{
			if (released)
				return TrackStatus.ErrorInvalidOperation;
			// Both gains become one average volume, where a device scales each channel by its own
			// gain.
			speaker.Volume = (leftGain + rightGain) / 2;
			return TrackStatus.Success;
		}

		void CheckNotReleased ()
		{
			if (released)
				throw new Java.Lang.IllegalStateException ("play() called on uninitialized AudioTrack.");
		}

		public interface IOnPlaybackPositionUpdateListener : IJavaObject {
			void OnMarkerReached (AudioTrack track);
			void OnPeriodicNotification (AudioTrack track);
		}
	}
}
