/*
 * Plays PCM through a process-wide native audio player in libNativeAudio.so, mapping each
 * SelbevioAudioPlayer hook to one native call. Initialize creates that player and makes it active,
 * and it keeps the player's descriptor as the session id shared by all instances; Shutdown
 * releases the player. PrepareAudio registers a callback through which any native event is
 * reported as completion, and the end of a track is handed to native code as a millisecond marker.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using Hyena;
using Selbevio.Android.Util;

namespace Selbevio.Android.Player
{
	internal class SelbevioNativePlayer : SelbevioAudioPlayer
	{
		const string TAG = "SelbevioNativePlayer";
		const int DEFAULT_NATIVE_SAMPLING_RATE = 44100;
		const int DEFAULT_NATIVE_BUFFER_FRAMES = 512;

        public delegate void EventCallback(int type);

		/// <summary>
		/// Stays 0 until Initialize succeeds; a failed Initialize leaves the earlier value in
		/// place.
		/// </summary>
		static int audio_session_id = 0;

		[DllImport("libNativeAudio.so")] static extern UInt32 createPcmAudioPlayer(UInt32 samplingRateHz, UInt32 bufferSizeFrames, bool withEffects);
        [DllImport("libNativeAudio.so")] static extern bool setActiveAudioPlayer(UInt32 audioPlayerDescriptor);
		[DllImport("libNativeAudio.so")] static extern void releasePcmAudioPlayer();
        [DllImport("libNativeAudio.so")] static extern void setEventCallback(EventCallback callback);
		[DllImport("libNativeAudio.so")] static extern void playAudio();
		[DllImport("libNativeAudio.so")] static extern void pauseAudio();
		[DllImport("libNativeAudio.so")] static extern void stopAudio();
		[DllImport("libNativeAudio.so")] static extern UInt32 writePcmBuffer(byte[] data, UInt32 offset, UInt32 size);
		[DllImport("libNativeAudio.so")] static extern void flushPcmBuffer();
		[DllImport("libNativeAudio.so")] static extern UInt32 getAudioDuration();
		[DllImport("libNativeAudio.so")] static extern UInt32 getAudioPosition();
		[DllImport("libNativeAudio.so")] static extern UInt32 getEnqueuedBytes();
		[DllImport("libNativeAudio.so")] static extern void setAudioPosition(UInt32 pos);
		[DllImport("libNativeAudio.so")] static extern void setAudioVolume(float level);
        [DllImport("libNativeAudio.so")] static extern void setEndMarker(UInt32 pos);

		/// <summary>
		/// Held in a field so that the delegate passed to native code is not garbage collected
		/// while native code can still call it.
		/// </summary>
		EventCallback event_callback;

		public SelbevioNativePlayer()
		{
			event_callback = new EventCallback (OnNativeAudioEvent);
		}

		public static UInt32 CalculateNumBufferFrames(UInt32 nativeNumBufferFrames)
		{
			// Use the device's native buffer size when known, otherwise the default, scaled by the device factor.
			UInt32 num_frames = DEFAULT_NATIVE_BUFFER_FRAMES;
			// Zero means the native size is unknown: 0 gives 512 frames and 256 gives 256, and
			// each is then multiplied by the device factor.
			if (nativeNumBufferFrames > 0) {
				num_frames = nativeNumBufferFrames;
			}
			return num_frames * DeviceHelper.PlaybackNumFramesFactor;
		}

        public static void Initialize(bool enableEffects, UInt32 requestedBufferFrames, UInt32 samplingRateHz = DEFAULT_NATIVE_SAMPLING_RATE)
		{
			var samples_per_buffer = CalculateNumBufferFrames(requestedBufferFrames);

			Log.Info (TAG, "Creating native PCM audio player with sampling rate of {0} Hz, and buffer size of {1} bytes per frame", samplingRateHz, samples_per_buffer);

			var player_descriptor = createPcmAudioPlayer (samplingRateHz, samples_per_buffer, enableEffects);

			// A zero descriptor means creation failed, and the session id is then left unchanged.
			if (player_descriptor == 0) {
				Log.Error (TAG, "Fatal error creating PCM audio player");
				return;
			}

			var res = setActiveAudioPlayer (player_descriptor);

			if (!res) {
				Log.Error (TAG, "Failed to set active audio player to ID {0}", player_descriptor);
				return;
			}

			audio_session_id = Convert.ToInt32 (player_descriptor);
		}

		public static void Shutdown()
		{
			releasePcmAudioPlayer ();
		}

        /// <summary>
        /// The event type is ignored, so every native event is treated as the end of the track.
        /// </summary>
        private void OnNativeAudioEvent(int type)
        {
            OnCompletion();
        }

		protected override int Write(byte [] audioData, int offsetInBytes, int sizeInBytes)
		{
			return (int) writePcmBuffer (audioData, (UInt32) offsetInBytes, (UInt32) sizeInBytes);
		}

		protected override void WriteEOT()
		{
			// NOOP
		}

		/// <summary>
		/// Reports success without changing the rate, because no native call is made.
		/// </summary>
		protected override AudioStatusCode SetPlaybackRate (int sampleRateInHz)
		{
			// Not implemented
			// http://developer.android.com/ndk/reference/group___native_media___core.html
			// http://developer.android.com/ndk/reference/group___native_media___player.html
			return AudioStatusCode.Success;
		}

		/// <summary>
		/// Installs the completion callback; until this runs, no native event reaches this
		/// instance.
		/// </summary>
		protected override void PrepareAudio()
		{
			setEventCallback (event_callback);
		}

		protected override void PlayAudio ()
		{
			playAudio ();
		}
            
		protected override void PauseAudio ()
		{
			pauseAudio ();
		}

		protected override void StopAudio()
		{
			stopAudio ();
		}

		protected override void FlushAudio (bool dueToSeek = false)
		{
			flushPcmBuffer ();

			// After a flush caused by a seek, waits 100 ms before returning.
			if (dueToSeek) {
				Thread.Sleep (100);
			}
		}

		protected override void ReleaseAudio()
		{
			// NOOP
		}

		/// <summary>
		/// Zero or negative durations become 1, so a 0 ms track sets the marker at 1.
		/// </summary>
		protected override void SetTrackEndMarker(int msec)
		{
			// Native Audio Framework expects values > 0 always.
			setEndMarker (Convert.ToUInt32(Math.Max (msec, 1)));
		}

		/// <summary>
		/// Averages both channels into one level, so 0.2 and 0.6 give 0.4.
		/// </summary>
		public override void SetVolume(float left, float right)
		{
			// Native Audio Framework only supports single level volume setting at present (main mix output only). 
			setAudioVolume ((left + right) / 2);
		}

		public override int CurrentPosition 
		{
			get { return this.LastSeekOffsetMsec + Convert.ToInt32(getAudioPosition()) - this.CurrTrackOffsetMsec; }
		}

		public override int SessionId {
			get { return audio_session_id; }
		}
	}
}
