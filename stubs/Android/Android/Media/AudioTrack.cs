// Stand-in of the Android platform: android.media.AudioTrack. It takes the 16-bit PCM written
// to it and keeps its settings, but plays nothing: the head stays at frame 0, so the marker
// listener is never called.
using Android.Runtime;

namespace Android.Media {

	[Register ("android/media/AudioTrack", DoNotGenerateAcw=true)]
	public class AudioTrack : Java.Lang.Object {

		const int MinSampleRate = 4000;
		const int MaxSampleRate = 192000;

		IOnPlaybackPositionUpdateListener listener;
		int marker_position;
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
		}

		public virtual int SampleRate { get; private set; }

		public virtual int AudioSessionId { get; private set; }

		public virtual int PlaybackHeadPosition {
			get { return 0; }
		}

		// The smallest buffer for two periods of the output mixer, or ErrorBadValue for a rate
		// or encoding a device refuses.
		public static int GetMinBufferSize (int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat)
		{
			if (sampleRateInHz < MinSampleRate || sampleRateInHz > MaxSampleRate || audioFormat != Encoding.Pcm16bit || channelConfig != ChannelOut.Stereo)
				return (int) TrackStatus.ErrorBadValue;
			int frames = 2 * AudioManager.OutputFramesPerBuffer * sampleRateInHz / AudioManager.OutputSampleRate;
			return frames * 4;
		}

		public virtual void Play ()
		{
			CheckNotReleased ();
		}

		public virtual void Pause ()
		{
			CheckNotReleased ();
		}

		public virtual void Flush ()
		{
		}

		public virtual void Release ()
		{
			released = true;
		}

		// All the bytes are taken at once, as nothing is played from them.
		public virtual int Write (byte [] audioData, int offsetInBytes, int sizeInBytes)
		{
			if (released)
				return (int) TrackStatus.ErrorInvalidOperation;
			if (audioData == null || offsetInBytes < 0 || sizeInBytes < 0 || offsetInBytes + sizeInBytes > audioData.Length)
				return (int) TrackStatus.ErrorBadValue;
			return sizeInBytes;
		}

		public virtual TrackStatus SetNotificationMarkerPosition (int markerInFrames)
		{
			if (released)
				return TrackStatus.ErrorInvalidOperation;
			marker_position = markerInFrames;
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
			playback_rate = sampleRateInHz;
			return (int) TrackStatus.Success;
		}

		public virtual TrackStatus SetStereoVolume (float leftGain, float rightGain)
		{
			return released ? TrackStatus.ErrorInvalidOperation : TrackStatus.Success;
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
