/*
 * Decodes streamed MP3 or AAC audio with Android MediaCodec and hands the PCM to subclass output
 * methods, under a player state machine. SetDataSource binds a stream to an extractor and Prepare
 * selects its track. Start waits until enough bytes are buffered, then PerformStart configures the
 * decoder and launches ProcessAudio on its own thread. That thread feeds extractor samples to the
 * decoder, drains decoded buffers through AudioWriter into Write, and performs seeks that other
 * threads request. In gapless mode, decode completion rebinds the extractor to NextStream and
 * starts a new thread without restarting output.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Android.Media;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Net.Secret;

using Hyena;
using Selbevio.Android.Util;

using JavaNioByteBuffer = Java.Nio.ByteBuffer;

namespace Selbevio.Android.Player
{
	abstract class SelbevioAudioPlayer : IAudioPlayer
	{
		/// <summary>
		/// Matches the subclass Write method, so AudioWriter can push PCM bytes without knowing the
		/// player; offset and size select a slice of the array.
		/// </summary>
		delegate int WriteHandler(byte[] audioData, int offsetInBytes, int sizeInBytes);
		
		/// <summary>
		/// Sits between the decoder output and the WriteHandler. Without gapless parameters each
		/// decoded buffer is copied into a reused slot and written at once. With them, a ring of
		/// num_buffers slots delays output by num_buffers - 1 buffers. That delay lets leading zero
		/// bytes be trimmed from the first buffers and trailing zero bytes from the last ones,
		/// which may span several buffers, before they reach the sink.
		/// </summary>
		class AudioWriter
		{
			const string GAPLESS_TAG         = "Gapless";
			/// <summary>
			/// TRIM_NONE disables a trim; TRIM_ALL_SILENCE sets a budget so large that trimming in
			/// practice stops only at the first non-zero byte.
			/// </summary>
			public const int TRIM_NONE        = 0;
			public const int TRIM_ALL_SILENCE = int.MaxValue;
			/// <summary>
			/// Value of first_index while the ring has not yet filled, meaning nothing may be
			/// written yet.
			/// </summary>
			const int INVALID_INDEX          = -1;
			/// <summary>
			/// Trims are rounded down to a multiple of the sample size so PCM frames are never
			/// split.
			/// </summary>
			const int DEFAULT_SAMPLE_SIZE    = 4;


			#region Private Fields

			/// <summary>
			/// Slot the next decoded buffer is copied into.
			/// </summary>
			int curr_index;
			/// <summary>
			/// Oldest held slot, the next one to be written; INVALID_INDEX until the ring has
			/// filled once.
			/// </summary>
			int first_index;
			/// <summary>
			/// Ring length, fixed at construction; buffer_list grows to this many slots on the
			/// first pass and its buffers are reused afterward.
			/// </summary>
			int num_buffers;
			List<WriteBuffer> buffer_list;
			WriteHandler WriteData;

			/// <summary>
			/// True when either trim budget is non-zero; only then is output delayed through the
			/// ring.
			/// </summary>
			bool is_gapless;
			/// <summary>
			/// Remaining byte budgets for the priming and padding trims; each drops to TRIM_NONE
			/// once audible data is found or the budget is spent.
			/// </summary>
			int  trim_priming;
			int  trim_padding;
			int  sample_size;

			#endregion

			#region Helper Classes
			/// <summary>
			/// One reusable byte array holding a decoded buffer; Offset and Size mark the slice
			/// still to be written after trimming.
			/// </summary>
			public class WriteBuffer {
				public WriteBuffer (int capacity) {
					this.Resize (capacity);
				}
			
				public int Offset {
					get;
					private set;
				}

				public int Size {
					get;
					private set;
				}

				public byte[] Data {
					get;
					private set;
				}
				
				public int Capacity {
					get { return Data != null ? Data.Length : 0; }
				}

				/// <summary>
				/// Allocates a fresh array and empties the slice; earlier contents are dropped, so
				/// it is only called right before a new Get.
				/// </summary>
				public void Resize (int capacity) {
					this.Data = new byte[capacity];
					this.Offset = 0;
					this.Size = 0;
				}

				/// <summary>
				/// Copies size bytes from the decoder buffer into the start of Data, so Capacity
				/// must be at least size.
				/// </summary>
				public void Get (AndroidByteBuffer buffer, int size) {
					buffer.Get (this.Data, 0, size);
					this.Offset = 0;
					this.Size = size;
				}
			
				/// <summary>
				/// Walks Offset forward over zero bytes, stopping at trimLimit, Capacity or the
				/// first non-zero byte. It then rounds Offset down to the sample size and shrinks
				/// Size by the same amount. For example, with sampleSize 4 and six leading zeros,
				/// Offset stops at 6 and is aligned down to 4, and 4 is returned.
				/// </summary>
				public int TrimPriming (int trimLimit, int sampleSize) {
					int max = this.Capacity;
					while (this.Offset < trimLimit && this.Offset < max && this.Data [this.Offset] == 0) {
						this.Offset++;
					}
					// buffer offset must always be aligned to sample size
					this.Offset -= (this.Offset % sampleSize);
					// Offset was 0 after Get, so the number of bytes skipped equals the new
					// Offset.
					this.Size -= this.Offset;
					
					return this.Offset;
				}
				
				/// <summary>
				/// Counts zero bytes backward from the end of the slice, up to trimLimit and not
				/// past Offset, then rounds the count down to the sample size before shrinking
				/// Size. Seven trailing zeros with sampleSize 4 trim 4 bytes and leave 3 zeros in
				/// place.
				/// </summary>
				public int TrimPadding (int trimLimit, int sampleSize) {
					int idx = this.Offset + this.Size - 1;
					int trim = 0;
					while (trim < trimLimit && idx >= this.Offset && this.Data [idx] == 0) {
						idx--;
						trim++;
					}
					trim -= (trim % sampleSize);
					this.Size -= trim;
					
	                return trim;
				}
			}
			#endregion

			/// <summary>
			/// Starts in pass-through mode: zero trim budgets leave is_gapless false, so each Write
			/// sends its buffer straight to the handler.
			/// </summary>
			public AudioWriter (WriteHandler write, int numBuffers) {
				this.WriteData = write;
				this.num_buffers = numBuffers;
				this.buffer_list = new List<WriteBuffer> ();
				this.SetGaplessParameters (0, 0, DEFAULT_SAMPLE_SIZE);
			}

			public int TotalPrimingBytesTrimmed {
				get;
				private set;
			}

			public int TotalPaddingBytesTrimmed {
				get;
				private set;
			}

			/// <summary>
			/// Call this before the first Write of a track, because it restarts the ring.
			/// Convert.ToInt32 throws OverflowException for values above int.MaxValue, so
			/// TRIM_ALL_SILENCE is the largest budget accepted.
			/// </summary>
			public void SetGaplessParameters (uint primingSamples, uint paddingSamples, uint sampleSize = DEFAULT_SAMPLE_SIZE) {
				this.trim_priming = Convert.ToInt32 (primingSamples);
				this.trim_padding = Convert.ToInt32 (paddingSamples);
				this.sample_size  = Convert.ToInt32 (sampleSize);
				
				this.is_gapless = trim_priming != TRIM_NONE || trim_padding != TRIM_NONE;
				
				// Restart filling from slot 0 with nothing held.
				this.first_index = INVALID_INDEX;
				this.curr_index  = 0;
			}

			/// <summary>
			/// isLastFrame makes this call trim trailing padding and then flush every held buffer.
			/// In gapless mode with num_buffers 3, the first two calls only fill slots 0 and 1. The
			/// third fills slot 2 and writes slot 0; the fourth refills slot 0 and writes slot 1.
			/// Each buffer therefore leaves two calls after it arrived.
			/// </summary>
			public void Write (AndroidByteBuffer buffer, int size, bool isLastFrame) {
				WriteBuffer wb = null;
				// Grow the slot list on the first pass around the ring; later passes reuse a slot
				// and resize it only when a larger buffer arrives.
				if (this.buffer_list.Count <= curr_index) {
					wb = new WriteBuffer (size);
					this.buffer_list.Add (wb);
				} else {
					wb = buffer_list [curr_index];
						
					if (wb.Capacity < size)
						wb.Resize (size);
				}
				
				wb.Get (buffer, size);

				// The ring counts as full once its last slot is filled, which makes slot 0 the
				// oldest. With num_buffers 1 this happens on the first call, so the single slot is
				// written on each call.
				if (first_index == INVALID_INDEX && curr_index == num_buffers - 1) {
					first_index = 0;
				}
				
				if (is_gapless) {
					if (trim_priming > 0)
					{
						// The priming trim applies to the buffer just received, which is still
						// held, before any of it is written.
						int limit     = Math.Min (trim_priming, wb.Size);
						int old_size  = wb.Size;
						// Example: with the default budget, an all-zero 4608-byte buffer trims
						// 4608 bytes, equal to its size, so the budget shrinks and the next buffer
						// is trimmed too. A buffer whose first non-zero byte sits at 100 trims 100
						// bytes and ends priming.
						int trimmed   = wb.TrimPriming (limit, sample_size);

						// stop trimming once audible data is hit or the trim limit is reached
						if (trimmed != old_size || trimmed == trim_priming)
							trim_priming = TRIM_NONE;
						else
							trim_priming -= trimmed;

						this.TotalPrimingBytesTrimmed += trimmed;
		            }
		            
		            if (isLastFrame && trim_padding > 0)
		            {
						int buf_size = 0;
						int trimmed  = 0;

						// MP3 encoders add padding just before the end-of-stream,
						// so the padding could be split up over multiple buffers
						// and recent buffers might not have trailing padding, this loop
						// grabs some buffers from the end of the circular write list to
						// deal with this. Note, this will also trim intentional silence added 
						// just before the end-of-track if needed
						int i = curr_index + 1;
						// Starting at curr_index + 1 makes the first backward step land on the
						// buffer just received.
						WriteBuffer wb2 = null;
						// Counts the held buffers: slots 0 up to curr_index while the ring has not filled.
						int loop = first_index == INVALID_INDEX ? curr_index + 1 : this.num_buffers;
						// Visits held buffers from newest to oldest, trimming each buffer's
						// trailing zeros. It stops when a buffer keeps audible data, the budget
						// runs out, or every held buffer has been visited.
						do
						{
							// move backwards in buffer list
							i = (i + this.num_buffers - 1) % this.num_buffers;

							wb2 = this.buffer_list [i];
							buf_size = wb2.Size;
							// A buffer trimmed down to nothing is skipped later, because writes
							// require Size > 0.
							trimmed  = wb2.TrimPadding (trim_padding, sample_size);

							// stop trimming once audible data is hit or the trim limit is reached
							if (trimmed != buf_size || trimmed == trim_padding)
								trim_padding = TRIM_NONE;
							else
								trim_padding -= trimmed;

							loop--;
						}
						// buffers trimmed, trim limit reached or every held buffer visited, so bail out
						while (trim_padding != 0 && i != first_index && loop > 0);

		            	this.TotalPaddingBytesTrimmed += trimmed;
		            }

		            // hold back output until the circular write list has filled up
					wb = (first_index != INVALID_INDEX) ? this.buffer_list [this.first_index] : null;
				}

				// In gapless mode wb is now the oldest held slot, or null while the ring is still
				// filling; otherwise it is the buffer just received. Empty slices, such as a fully
				// trimmed buffer, are not written.
				if (wb != null && wb.Size > 0)
				{
					WriteData (wb.Data, wb.Offset, wb.Size);
				}
				
				// advance buffer index forward
				curr_index = (first_index != INVALID_INDEX) ? first_index : curr_index + 1;

				// advance first index after we write out the first buffer
				if (first_index != INVALID_INDEX) {
					// After advancing, first_index is again the oldest held slot, one past
					// curr_index around the ring.
					first_index = (first_index + 1) % this.num_buffers;
				}

				// write out the rest of the buffers in the circular write list
				if (is_gapless && isLastFrame)
				{
					// Flushes held buffers oldest first. When the ring had filled, it runs from
					// the oldest slot around to curr_index; when it had not, it runs from slot 0
					// to the last filled slot. With num_buffers 1 the range is empty, because the
					// single slot was just written.
					int i = first_index == INVALID_INDEX ? 0 : first_index;
					while (i != curr_index)
					{
						wb = this.buffer_list [i];
						if (wb.Size > 0) {
							WriteData (wb.Data, wb.Offset, wb.Size);
						}
						i = (i + 1) % this.num_buffers;
					}
					
					// reset vars for next gapless cycle
					this.first_index = INVALID_INDEX;
					this.curr_index = 0;
				}
			}

		}
		
		const string            TAG = "SelbevioAudioPlayer";

		/// <summary>
		/// Each decoder dequeue waits at most 20 ms; the value is in microseconds.
		/// </summary>
		const long DECODER_TIMEOUT_US              = 20000;
		/// <summary>
		/// Consecutive dequeue attempts without decoded output before ProcessAudio gives up; the
		/// counter resets only when a dequeued buffer holds data.
		/// </summary>
		const int  MAX_OUTPUT_RETRIES              = 50;
		/// <summary>
		/// Longest wait for an online seek before processing resumes anyway.
		/// </summary>
		const int  SEEK_ONLINE_WAIT_LIMIT_MSEC     = 7000;
		/// <summary>
		/// 12000 bytes must be buffered before Start begins decoding; GAPLESS_PADDING_LIMIT reuses
		/// the figure to size the gapless ring.
		/// </summary>
		const int  INTIAL_BYTES_NEEDED             = 100 * 120;
		const int  WIFI_MP3_BITRATE                = 192;
		/// <summary>
		/// Value of seek_requested_msec when no seek is pending; it is also the value the
		/// extractor's Seek returns on failure.
		/// </summary>
		const int  NO_SEEK_REQUESTED               = -1;
		const int  GAPLESS_PADDING_LIMIT           = INTIAL_BYTES_NEEDED;
		/// <summary>
		/// Milliseconds OnCompletion waits for decoding to finish.
		/// </summary>
		const int  WAIT_FOR_DECODE_COMPLETE_TIMEOUT= 5000;
		const string AAC_DECODER_DEFAULT_NAME      = "aac-decoder";
		const string MP3_DECODER_DEFAULT_NAME      = "mp3-decoder";

		const double BYTES_PER_MSEC                = (44100 * 2 * 16.0 / 8.0) / 1000.0;

		#region Private Fields
		Thread  audio_processing_thread;
		/// <summary>
		/// Cleared by StopProcessing to end the processing loop; volatile because the processing
		/// thread reads it on each iteration.
		/// </summary>
		volatile bool continue_processing;
		/// <summary>
		/// Written by SeekTo and by extractor setup on other threads and consumed by the processing
		/// thread, which performs the seek at the top of its next iteration.
		/// </summary>
		volatile int seek_requested_msec;
		/// <summary>
		/// Set by PerformStart and cleared by Pause and StopProcessing; PerformSeek and the
		/// stream-wait handlers read it to decide whether to resume output.
		/// </summary>
		bool is_playing;

		IMediaExtractor mp3_extractor;
		IMediaExtractor aac_extractor;
		/// <summary>
		/// Serializes PerformStart and Pause, as well as the post actions StopProcessing runs after
		/// the processing thread ends.
		/// </summary>
		object thread_lock = new object();

		IMediaExtractor media_extractor;
		/// <summary>
		/// True when the next PerformStart must configure media_decoder for a newly bound stream.
		/// </summary>
		bool configure_decoder;
		MediaCodec mp3_decoder;
		MediaCodec aac_decoder;
		/// <summary>
		/// Signaled while no online seek is pending. WaitWhileStreamIsSeeking resets it, so the
		/// processing loop blocks until EndWaitForSeekingStream sets it.
		/// </summary>
		ManualResetEvent seeking_online = new ManualResetEvent (true);

		MediaCodec media_decoder;
		string media_decoder_name;
		/// <summary>
		/// Receives size, presentation time and flags for each dequeued output buffer.
		/// </summary>
		MediaCodec.BufferInfo buffer_info;
		/// <summary>
		/// Presentation time of the last decoded output, used to measure how far decoding runs
		/// ahead of playback; 0 means unknown.
		/// </summary>
		int last_decoded_presentation_time_ms;

		AudioStream curr_stream;
		/// <summary>
		/// Shared instances reported to the listener at the start and end of each buffering wait.
		/// </summary>
		readonly SelbevioAudioInfo buffering_start = new SelbevioAudioInfo (AudioInfoDetail.BufferingStart);
		readonly SelbevioAudioInfo buffering_end   = new SelbevioAudioInfo (AudioInfoDetail.BufferingEnd);
		readonly object resource_lock = new object();
		/// <summary>
		/// Signaled while no stream is bound or once decoding has finished; OnCompletion waits on
		/// it before switching to NextStream.
		/// </summary>
		ManualResetEvent done_processing = new ManualResetEvent (true);

		/// <summary>
		/// When decoders cannot be reconfigured on this device, ConfigureMediaDecoder releases and
		/// re-creates them for each stream.
		/// </summary>
		static bool reinit_decoder = !DeviceHelper.IsMediaDecoderReconfigurable;
		#endregion
		
		#region Player Methods that must be implemented by subclasses
		/// <summary>
		/// Receives decoded PCM slices through AudioWriter, on the processing thread.
		/// </summary>
		protected abstract int Write (byte[] audioData, int offsetInBytes, int sizeInBytes);
		protected abstract void WriteEOT ();
		protected abstract AudioStatusCode SetPlaybackRate (int sampleRateInHz);
		
		protected abstract void PrepareAudio ();
		protected abstract void PlayAudio ();
		protected abstract void PauseAudio ();
		protected abstract void StopAudio();
		protected abstract void FlushAudio (bool dueToSeek = false);
		protected abstract void ReleaseAudio ();
		/// <summary>
		/// Receives a position on the player's running timeline: the end of the current track,
		/// shifted by CurrTrackOffsetMsec for earlier gapless tracks.
		/// </summary>
		protected abstract void SetTrackEndMarker (int msec);
		
		public abstract void SetVolume (float left, float right);
		public abstract int CurrentPosition { get; }
		public abstract int SessionId { get; }
		#endregion

		#region Constructor
		/// <summary>
		/// Both extractors and both decoders are created once and reused for each stream. A decoder
		/// creation failure leaves the player Uninitialized, which SetDataSource rejects.
		/// </summary>
		protected SelbevioAudioPlayer ()
		{
			this.mp3_extractor = new MP3Extractor ();
			this.aac_extractor = new AACExtractor ();
			this.media_extractor = null;
			this.State = InitializeMediaDecoder () ? AudioPlayerState.Reset : AudioPlayerState.Uninitialized;
		}
		#endregion

		#region Implimented Properties
		/// <summary>
		/// Track position the extractor landed on after the last seek; PerformStart subtracts it
		/// from Duration to place the end marker.
		/// </summary>
		protected int LastSeekOffsetMsec {
			get; set;
		}
		
		/// <summary>
		/// Playback position accumulated over earlier gapless tracks, added so end markers line up
		/// with the output's running position.
		/// </summary>
		protected int CurrTrackOffsetMsec {
			get; set;
		}
		#endregion
		#region IAudioPlayer Interface Implementation
		public IAudioPlayerListener Listener {
			get; set;
		}

		/// <summary>
		/// Setting a stream resets done_processing and clearing it signals the event, so
		/// OnCompletion blocks only while a bound stream may still be decoding.
		/// </summary>
		protected AudioStream CurrStream {
			get { return this.curr_stream; }
			private set { 
				this.curr_stream = value;
				if (this.curr_stream == null) {
					this.done_processing.Set ();
				} else {
					this.done_processing.Reset ();
				}
			}
		}

		protected AudioStream NextStream { 
			get; private set;
		}
		
		public AudioStream Stream {
			get { return this.curr_stream; }
		}
		
		public AudioPlayerState State {
			get; private set;
		}

		public AudioPlaybackMode PlaybackMode {
			get; set;
		}

		public int Duration {
			get; private set;
		}

		public string StreamQuality {
			get;
			private set;
		}
		
		public bool SupportsGaplessPlayback {
			get { return true; }
		}

		public bool IsPlaying {
			get { return this.is_playing; }
		}

		public bool IsPreparing {
			get { return this.State == AudioPlayerState.Preparing; }
		}
		
		public bool IsPrepared {
			get { return this.State == AudioPlayerState.Prepared; }
		}

		public bool IsResetting {
			get { return this.State == AudioPlayerState.Resetting; }
		}
		
		public bool IsReset {
			get { return this.State == AudioPlayerState.Reset; }
		}

		public bool IsCompleted {
			get { return this.State == AudioPlayerState.Completed; }
		}

		bool InGaplessPlaybackMode {
			get { return this.PlaybackMode == AudioPlaybackMode.Gapless; }
		}

		public int LastReportedBufferedPercent {
			get {
				// Example: 3000000 of 6000000 bytes buffered gives 50; a zero total length gives
				// 0.
				return CurrStream != null && CurrStream.TotalLength > 0 ? (int)((CurrStream.BytesBuffered / (double)CurrStream.TotalLength) * 100.0f) : 0;
			}
		}

		/// <summary>
		/// A mismatch is reported through OnError, which moves the player to Error, and false is
		/// returned so the caller aborts.
		/// </summary>
		bool CheckState (AudioPlayerState expectedState, [CallerMemberName] string methodName = "")
		{
			if (this.State != expectedState) {
				this.OnError (new SelbevioAudioError (string.Format ("{0}.{1}() - invalid audio state, expected: {2}, current state: {3}",
				                                 TAG, methodName, expectedState.ToString (), this.State.ToString ()),
				                                 TrackPlaybackInfoError.AudioError, stopPlayback: true));
			}

			return this.State == expectedState;
		}

		bool CheckStates (AudioPlayerState[] expectedStates, [CallerMemberName] string methodName = "")
		{
			if (!Array.Exists (expectedStates, s => s == this.State)) {
				string exp_states = string.Empty;
				foreach (AudioPlayerState state in expectedStates) {
					exp_states += state.ToString () + ", ";
				}

				this.OnError (new SelbevioAudioError (string.Format ("{0}.{1}() - invalid audio state, expected: {2}" +
				                                                 "current state: {3}", TAG, methodName, exp_states, this.State.ToString ()),
				                                                 TrackPlaybackInfoError.AudioError, stopPlayback: true));
				return false;
			}
			
			return true;
		}
		
		[Conditional ("BETA"), Conditional ("DEBUG"), Conditional ("RELEASE")]
		protected static void LogEntryPoint (string tag, [CallerMemberName] string methodName = "")
		{
		}

		/// <summary>
		/// For example, an ActualBitrate of 192000 yields the type followed by 192 kbps. A zero
		/// bitrate gives the type alone and a null stream an empty string.
		/// </summary>
		static string FormatStreamQuality (AudioStream stream)
		{
			string quality = string.Empty;
			if (stream != null)
			{
				if (stream.ActualBitrate > 0) {
					quality = string.Format ("{0} {1} kbps", stream.ActualType.ToString (), stream.ActualBitrate / 1000);
				} else {
					quality = stream.ActualType.ToString ();
				}
			}

			return quality;
		}

		/// <summary>
		/// Creates one decoder per MIME type and a fresh BufferInfo; returns true only when both
		/// decoders exist.
		/// </summary>
		bool InitializeMediaDecoder ()
		{
			this.buffer_info = new MediaCodec.BufferInfo ();
			this.mp3_decoder = MediaCodec.CreateDecoderByType ("audio/mpeg");
			this.aac_decoder = MediaCodec.CreateDecoderByType ("audio/mp4a-latm");

			if (mp3_decoder == null || aac_decoder == null)
				Log.Error (TAG, "Initialization failed! mp3_decoder: {0}, aac_decoder: {1}", mp3_decoder, aac_decoder);
			
			return mp3_decoder != null && aac_decoder != null;
		}
		
		/// <summary>
		/// Releases both codecs and clears media_decoder, so a decoder must be configured again
		/// before the next start.
		/// </summary>
		void ReleaseMediaDecoder ()
		{
			if (this.mp3_decoder != null) {
				this.mp3_decoder.Release ();
				this.mp3_decoder = null;
			}
			
			if (this.aac_decoder != null) {
				this.aac_decoder.Release ();
				this.aac_decoder = null;
			}
			
			this.media_decoder = null;
			this.media_decoder_name = string.Empty;

			if (this.buffer_info != null) {
				this.buffer_info = null;
			}
		}
		
		/// <summary>
		/// Chooses the decoder by response type, with any non-AAC type using the MP3 decoder. It
		/// configures that decoder from the extractor's track 0 format and clears configure_decoder
		/// on success. False tells the caller to report an error.
		/// </summary>
		bool ConfigureMediaDecoder (AudioStream stream)
		{
			if (reinit_decoder) {
				ReleaseMediaDecoder ();
				if (!InitializeMediaDecoder ())
					return false;
			}

			if (stream.ResponseType == MediaType.AAC) {
				media_decoder = aac_decoder;
				// media_decoder_name appears only in log messages; older devices get a fixed name.
				media_decoder_name = DeviceHelper.IsJellyBeanMr2OrHigher ? media_decoder.Name : AAC_DECODER_DEFAULT_NAME;
			} else {
				media_decoder = mp3_decoder;
				media_decoder_name = DeviceHelper.IsJellyBeanMr2OrHigher ? media_decoder.Name : MP3_DECODER_DEFAULT_NAME;
			}
			
			AndroidMediaFormat media_format = new AndroidMediaFormat ();
			// The extractor must already hold the stream's data source, so
			// InitializeMediaExtractor has to run first.
			if (!media_extractor.GetTrackFormat (0, media_format)) {
				Log.Error (TAG, "Unable to retrieve MediaFormat from MediaExtractor");
				return false;
			}

			try {
				Log.Info (TAG, "Configuring {0} decoder...", stream.ResponseType == MediaType.AAC ? "AAC" : "MP3");
				media_decoder.Configure (media_format.GetMediaFormat (), null, null, 0);
			} catch (Java.Lang.IllegalStateException) {
				Log.Error (TAG, "Media decoder threw an IllegalStateException, input format was {0}, trying to reinitialize" +
				           " and reconfigure the decoder...", media_format.ToString ());
				
				// One retry with freshly created decoders; an exception from this second Configure
				// is not caught here.
				if (InitializeMediaDecoder ()) {
					media_decoder = (stream.ResponseType == MediaType.AAC) ? aac_decoder : mp3_decoder;
					media_decoder.Configure (media_format.GetMediaFormat (), null, null, 0);
				} else
					return false;
			}

			configure_decoder = false;
			return true;
		}

		/// <summary>
		/// Wraps the stream in a media source whose wait and online-seek events drive buffering
		/// notices, and binds it to the extractor matching the stream type. Any pending seek is
		/// dropped, since it would refer to the previous stream.
		/// </summary>
		void InitializeMediaExtractor (AudioStream stream, bool configureDecoder)
		{
			AudioStreamMediaSource source = new AudioStreamMediaSource (stream, new ConstantRateLSBufferAlgorithm (25));
			source.WaitForStreamProgressBegin += OnWaitForStreamProgressBegin;
			source.WaitForStreamProgressEnd  += OnWaitForStreamProgressEnd;
			source.StreamSeekingOnline += OnStreamSeekingOnline;
			
			// select the correct extractor based on stream type
			this.media_extractor = (stream.ResponseType == MediaType.AAC) ? aac_extractor : mp3_extractor;
			this.media_extractor.SetDataSource (source);
			this.seek_requested_msec = NO_SEEK_REQUESTED;
			
			// PerformStart reads this to decide whether the decoder must be configured.
			this.configure_decoder = configureDecoder;
		}

		/// <summary>
		/// Unhooks the current source's events and detaches both extractors, leaving
		/// media_extractor null until the next InitializeMediaExtractor.
		/// </summary>
		void ReleaseMediaExtractor ()
		{
			AudioStreamMediaSource source = this.media_extractor != null ? this.media_extractor.MediaSource as AudioStreamMediaSource : null;
			if (source != null) {
				source.WaitForStreamProgressBegin -= OnWaitForStreamProgressBegin;
				source.WaitForStreamProgressEnd -= OnWaitForStreamProgressEnd;
				source.StreamSeekingOnline -= OnStreamSeekingOnline;
			}

			this.mp3_extractor.ReleaseDataSource ();
			this.aac_extractor.ReleaseDataSource ();
			this.media_extractor = null;
		}
		
		/// <summary>
		/// Only valid in Reset with a non-null stream, and moves the player to Ready. A null stream
		/// in Reset makes CheckState pass, so that call is ignored without an error.
		/// </summary>
		public void SetDataSource (AudioStream stream)
		{
			bool error = false;
			lock (resource_lock) {
				// only supported in the preinit state
				if (this.State == AudioPlayerState.Reset && stream != null) {
					this.CurrStream = stream;
					this.InitializeMediaExtractor (stream, true);
	            	// Duration in whole milliseconds, or 0 without track metadata.
	            	this.Duration = stream.Track != null ? Convert.ToInt32 (stream.Track.Duration.TotalMilliseconds) : 0;
	            	this.LastSeekOffsetMsec = 0;
	            	this.CurrTrackOffsetMsec = 0;

					State = AudioPlayerState.Ready;
				} else {
					error = true;
				}
			}
			
			if (error)
				CheckState (AudioPlayerState.Reset, "SetDataSource");
        }
        
        /// <summary>
        /// The stored stream is picked up by OnAudioDecodeCompleted for gapless continuation and
        /// made current by OnCompletion.
        /// </summary>
        public void SetNextDataSource (AudioStream stream)
        {
			if (!CheckStates (new [] { AudioPlayerState.Ready, AudioPlayerState.Prepared }, "SetNextDataSource"))
				return;

			this.NextStream = stream;
        }
        
		public void PrepareAsync ()
		{			
			// Prepare runs on a pool thread. OnPrepared notifies the listener only when Prepare
			// succeeded; an error has already been reported through OnError.
			ThreadAssist.SpawnThreadPool (() => {
				this.Prepare ();
				if (this.State == AudioPlayerState.Prepared)
					this.OnPrepared ();
			});
		}

		/// <summary>
		/// Also allowed from Prepared. A parse failure in SelectTrack is reported through OnError
		/// and leaves the player in Error, so PrepareAsync does not call OnPrepared.
		/// </summary>
		public void Prepare ()
		{
			if (!CheckStates (new [] { AudioPlayerState.Ready, AudioPlayerState.Prepared }, "Prepare")) {
				return;
			}

			try {
				this.media_extractor.SelectTrack (0);
        		this.StreamQuality = FormatStreamQuality (this.CurrStream);
				this.State = AudioPlayerState.Prepared;
			} catch (MediaParseException e) {
				Log.Error (TAG, "MediaParseException caught: {0}", e);
				this.OnError (new SelbevioAudioError("MediaExtractor: MediaParseException in Prepare()", TrackPlaybackInfoError.UnableToStreamTrack, stopPlayback: false));
			}
		}
		
		/// <summary>
		/// Returns at once while uninitialized or already reset. Resetting is set before teardown
		/// so other calls fail their state checks; the teardown itself runs on a pool thread after
		/// the processing thread ends.
		/// </summary>
		public void Reset ()
		{
			if (this.State == AudioPlayerState.Uninitialized ||
			    this.State == AudioPlayerState.Uninitializing ||
			    this.State == AudioPlayerState.Reset) {
				return;
			}

			this.State = AudioPlayerState.Resetting;
			this.StopProcessing (() => {
				lock (resource_lock) {
					// check if we were reset while we were paused above
					if (this.State == AudioPlayerState.Uninitialized ||
						this.State == AudioPlayerState.Uninitializing ||
						this.State == AudioPlayerState.Reset) {
						return;
					}

					this.ReleaseMediaExtractor ();
	
		            if (this.CurrStream != null) {
						this.CurrStream.DownloadProgress -= OnInitialStreamDownloadProgress;
	            		// Clearing CurrStream signals done_processing, releasing any OnCompletion
	            		// waiting on it.
	            		this.CurrStream = null;
					}
	            	this.NextStream = null;
					
					this.State = AudioPlayerState.Reset;
				}
			});
		}
		
		/// <summary>
		/// The Uninitializing state is claimed under resource_lock, so a concurrent Release returns
		/// instead of tearing down a second time.
		/// </summary>
		public void Release ()
		{
			lock (resource_lock) {
				if (this.State == AudioPlayerState.Uninitialized || this.State == AudioPlayerState.Uninitializing) {
					return;
				}
				this.State = AudioPlayerState.Uninitializing;
			}

			// Runs after the processing thread has ended, so the decoders are no longer in use
			// when they are released.
			this.StopProcessing (() =>
			{
				this.ReleaseMediaExtractor ();
				this.ReleaseMediaDecoder ();
				this.ReleaseAudio ();

				if (this.CurrStream != null) {
					this.CurrStream.DownloadProgress -= OnInitialStreamDownloadProgress;
					this.CurrStream = null;
				}
				this.NextStream = null;

				// need to throw out extractors because release does not return us to the 
				// initialized state, where we are able to set the data source and call selecttrack
				this.mp3_extractor = null;
				this.aac_extractor = null;
				this.State = AudioPlayerState.Uninitialized;
				this.OnReleased ();
			});
		}
		
		/// <summary>
		/// PrepareAudio runs before the null check, so the output is prepared even when the start
		/// is then abandoned.
		/// </summary>
		public void Start ()
		{
			if (!CheckState (AudioPlayerState.Prepared, "Start")) {
				return;
			}
			
			// make sure AudioTrack is ready for playback 
			this.PrepareAudio ();
			
			if (this.CurrStream == null || CurrStream.IsDisposed) {
				// this shouldn't happen, in theory...
				Log.Warning (TAG, "Start() - Attempting to start but CurrStream is null or disposed, State is {0}. Another thread might have called"+
				             " Release() or Reset() before we had a chance to start", this.State.ToString ());
				return;
			}
			
			// hasn't been fully downloaded, but had we buffered enough data to allow us to begin decoding mp3 frames and begin playback?
			if (CurrStream.IsFullyLoaded || CurrStream.BytesBuffered > INTIAL_BYTES_NEEDED) {
				// Example: with 15000 bytes buffered, above the 12000-byte threshold, playback
				// starts now. With 8000 bytes the player waits for download progress and reports
				// buffering start.
				this.PerformStart (this.CurrStream);
			} else {
				// OnInitialStreamDownloadProgress calls PerformStart once the threshold is
				// crossed, then unsubscribes.
				this.CurrStream.DownloadProgress += OnInitialStreamDownloadProgress;
				this.OnInfo (this.buffering_start);
			}
		}

		/// <summary>
		/// State is left unchanged; only the processing thread and the audio output are stopped.
		/// </summary>
		public void Stop ()
		{
			if (!CheckStates (new [] { AudioPlayerState.Prepared, AudioPlayerState.Error}, "Stop")) {
				return;
			}
			
			this.StopProcessing (null);
		}

		/// <summary>
		/// Only records the request; the processing thread performs it at the top of its next
		/// iteration. A seek made before the thread exists is held until one starts.
		/// </summary>
		public void SeekTo (int msec)
		{
			if (!CheckState (AudioPlayerState.Prepared, "SeekTo"))
				return;

			this.seek_requested_msec = msec;
		}

		public void Pause ()
		{
			if (!CheckStates (new [] { AudioPlayerState.Prepared, AudioPlayerState.Error }, "Pause")) {
				return;
			}
			
			lock (this.thread_lock) {
				this.is_playing = false;
				this.PauseAudio ();
			}
		}

		/// <summary>
		/// newGaplessTrack is true when continuing into the next stream from the processing thread,
		/// where output is already playing.
		/// </summary>
		void PerformStart (AudioStream stream, bool newGaplessTrack = false)
		{
			lock (this.thread_lock) {
				// A configure failure returns without starting, leaving is_playing unchanged and
				// the player in Error.
				if (this.configure_decoder && !this.ConfigureMediaDecoder (stream)) {
					this.OnError (new SelbevioAudioError ("PerformStart() - Could not initialize or configure media decoder!",
									 				  TrackPlaybackInfoError.DecoderError, stopPlayback: false));
					return;
				}

				// Set before a new thread starts: a seek made before the start is kept for that
				// thread, and its PerformSeek reads this to resume playback.
				this.is_playing = true;

				// Only one processing thread runs at a time. The presentation-time state is reset
				// only when a new thread is created.
				if (this.audio_processing_thread == null) {
					this.audio_processing_thread = new Thread (ProcessAudio);
					this.continue_processing = true;
					// Resetting the last presentation time keeps the first decode-ahead estimate
					// at 0 for the new thread.
					this.last_decoded_presentation_time_ms = 0;
					this.audio_processing_thread.Start ();
				}

				// since we've been writing bytes to the decoder's input buffer 
				// and they've been decoded into PCM output, the audioTrack is playing audio...
				if (!newGaplessTrack) {
					// Example: Duration 200000 ms and a seek that landed at 60000 ms, with no
					// earlier tracks, put the marker at 140000 ms.
					this.SetTrackEndMarker (CurrTrackOffsetMsec + (Duration - LastSeekOffsetMsec));
					this.PlayAudio (); 
				}
			}
		}

		/// <summary>
		/// Runs on the processing thread. Playback is paused and the extractor moved, and both
		/// output and decoder are flushed of data from the old position. Playback resumes only if
		/// it was playing before.
		/// </summary>
		void PerformSeek (int seekMsec)
		{
			bool is_playing = this.IsPlaying;
			this.Pause ();

			this.CurrTrackOffsetMsec = 0;
			// CurrTrackOffsetMsec is cleared, so after a seek the end marker counts only from the
			// seek point within the current track.
			this.LastSeekOffsetMsec = media_extractor.Seek (seekMsec, SeekOrigin.Begin);
			if (this.LastSeekOffsetMsec == NO_SEEK_REQUESTED) {
				// something went wrong...
				this.OnError (new SelbevioAudioError ("Unable to seek, mp3 extractor's media source is either null or its duration could not be determined",
				                                  TrackPlaybackInfoError.AudioError, stopPlayback: true));
	            // just set it to 0
	            this.LastSeekOffsetMsec = 0;
			}

			// if there are any PCM samples being played out when we seek
			// we want to flush out the AudioTrack immediately so there is no delay...
			FlushAudio (dueToSeek: true);

			// flush out any pending buffers in the mediaCodec/mediaExtractor
			media_decoder.Flush ();
			// Start reuses the running thread because audio_processing_thread is still set. It
			// only proceeds from Prepared, so after a failed extractor seek the player stays
			// paused in Error.
			if (is_playing) this.Start ();

			// Notifying on a pool thread keeps listener code off the processing thread.
			ThreadAssist.SpawnThreadPool (() => this.OnSeekComplete ());
		}

		/// <summary>
		/// Signals the processing thread to stop and returns without waiting; postAction runs on a
		/// pool thread once the thread has ended.
		/// </summary>
		void StopProcessing (Action postAction = null)
		{
			this.continue_processing = false;
			// Cancelling lets a read that is blocked on stream data return, so the loop can see
			// continue_processing and exit.
			if (this.media_extractor != null)
				this.media_extractor.CancelIfWaiting ();

			// Output that is not playing is flushed instead of stopped.
			if (this.IsPlaying) {
				this.is_playing = false;
				this.StopAudio ();
			} else {
				this.FlushAudio (dueToSeek: false);
			}

			// Releases a processing loop blocked on an online seek.
			this.EndWaitForSeekingStream (this.CurrStream);

			// The join runs on a pool thread so the caller is never blocked, and outside thread_lock,
			// which the processing thread takes in Pause and PerformStart. The post action runs
			// under thread_lock after the thread has ended.
			ThreadAssist.SpawnThreadPool (() => {
				Thread processing_thread = this.audio_processing_thread;
				if (processing_thread != null)
					processing_thread.Join ();

				lock (thread_lock) {
					this.audio_processing_thread = null;

					if (postAction != null)
						postAction ();
				}
			});
		}

		/// <summary>
		/// Decoding loop run on audio_processing_thread. Each iteration performs any pending seek,
		/// waits out an online seek, queues one extractor sample and drains at most one decoded
		/// buffer into AudioWriter. It ends at decoder end of stream, after MAX_OUTPUT_RETRIES
		/// empty dequeues, or when StopProcessing clears continue_processing.
		/// </summary>
		void ProcessAudio ()
		{
			int output_retries = 0;
			bool input_eos = false;
			bool output_eos = false;
			AndroidByteBuffer input_buffer = new AndroidByteBuffer ();
			AndroidByteBuffer output_buffer = new AndroidByteBuffer ();
			// Created on the first non-empty output, so the ring can be sized from the decoder's
			// buffer size.
			AudioWriter writer = null;

			try {
				this.media_decoder.Start ();
				// These arrays are indexed by the indices the dequeue calls return.
				JavaNioByteBuffer[] input_buffers = this.media_decoder.GetInputBuffers ();
				JavaNioByteBuffer[] output_buffers = this.media_decoder.GetOutputBuffers ();

				while (!output_eos && output_retries < MAX_OUTPUT_RETRIES && this.continue_processing) {
					if (this.seek_requested_msec != NO_SEEK_REQUESTED) {
						this.PerformSeek (this.seek_requested_msec);
						this.last_decoded_presentation_time_ms = 0;
						this.seek_requested_msec = NO_SEEK_REQUESTED;
						// The seek takes the extractor back from its end, so input is fed again.
						input_eos = false;
					}

					// block while the stream is seeking online, but never longer than the limit
					if (!this.seeking_online.WaitOne (SEEK_ONLINE_WAIT_LIMIT_MSEC)) {
						Log.Error (TAG, "Timed out from waiting for online seeking to complete. Waited {0} msec", SEEK_ONLINE_WAIT_LIMIT_MSEC);
						// Forcing the event open lets decoding continue instead of blocking
						// indefinitely.
						this.seeking_online.Set ();
					}

					if (!input_eos) {
						// An index below 0 means no input buffer freed up within the timeout; the
						// sample is fed on a later iteration.
						int input_index = this.media_decoder.DequeueInputBuffer (DECODER_TIMEOUT_US);
						if (input_index >= 0) {
							input_buffer.Buffer = input_buffers [input_index];
							input_buffer.Clear ();

							// how far decoding is ahead of playback
							int decode_ahead_msec = 0;
							// Example: last decoded at 15000 ms with playback at 12000 ms gives
							// 3000 ms ahead. A zero presentation time, or decoding behind
							// playback, passes 0.
							if (this.last_decoded_presentation_time_ms > 0 && this.last_decoded_presentation_time_ms > CurrentPosition)
								decode_ahead_msec = this.last_decoded_presentation_time_ms - CurrentPosition;

							int sample_size = this.media_extractor.ReadSampleData (input_buffer, 0, decode_ahead_msec);
							long presentation_time_us = 0;
							// A negative size ends the input: an empty buffer is queued with the
							// end-of-stream flag so the decoder can emit its final output.
							if (sample_size < 0) {
								input_eos = true;
								sample_size = 0;
								this.OnAudioExtractCompleted ();
							} else {
								presentation_time_us = this.media_extractor.SampleTime;
							}

							this.media_decoder.QueueInputBuffer (input_index, 0, sample_size, presentation_time_us,
							                                     input_eos ? MediaCodecBufferFlags.EndOfStream : 0);
							// The extractor is not advanced past its end.
							if (!input_eos)
								this.media_extractor.Advance ();
						} else {
							Log.Warning (TAG, "{0}: DequeueInputBuffer() return value: {1}", this.media_decoder_name, input_index);
						}
					}

					int output_index = this.media_decoder.DequeueOutputBuffer (this.buffer_info, DECODER_TIMEOUT_US);
					if (output_index >= 0) {
						// Only output carrying data proves progress, so only it resets the retry
						// count.
						int output_size = this.buffer_info.Size;
						if (output_size > 0)
							output_retries = 0;

						output_buffer.Buffer = output_buffers [output_index];
						// Microseconds to milliseconds, truncated.
						this.last_decoded_presentation_time_ms = (int)(this.buffer_info.PresentationTimeUs / 1000);
						if ((this.buffer_info.Flags & MediaCodecBufferFlags.EndOfStream) != 0)
							output_eos = true;

						// After a stop, decoded data is discarded, but the buffer is still
						// released back to the decoder.
						if (this.continue_processing && output_size > 0) {
							if (writer == null) {
								// Example: 4608-byte outputs give 12000 / 4608 = 2 slots and
								// 2304-byte outputs give 5, while outputs over 12000 bytes get 2.
								// Outside gapless mode one slot passes data straight through.
								int num_buffers = 1;
								if (this.InGaplessPlaybackMode)
									num_buffers = output_size > GAPLESS_PADDING_LIMIT ? 2 : GAPLESS_PADDING_LIMIT / output_size;

								writer = new AudioWriter (Write, num_buffers);
								if (this.InGaplessPlaybackMode)
									writer.SetGaplessParameters (AudioWriter.TRIM_ALL_SILENCE, AudioWriter.TRIM_ALL_SILENCE);
							}
							// The end-of-stream flag on this output tells the writer to trim
							// trailing silence and flush its held buffers.
							writer.Write (output_buffer, output_size, output_eos);
						}

						output_buffer.Clear ();
						// false releases the buffer without rendering it to a surface.
						this.media_decoder.ReleaseOutputBuffer (output_index, false);
					} else if (output_index == (int)MediaCodecInfoState.OutputBuffersChanged) {
						// The decoder replaced its output buffers, so the cached array must be
						// refreshed before the next index is used.
						output_buffers = this.media_decoder.GetOutputBuffers ();
					} else if (output_index == (int)MediaCodecInfoState.OutputFormatChanged) {
						MediaFormat output_format = this.media_decoder.OutputFormat;
						if (output_format != null) {
							int sample_rate = output_format.GetInteger (MediaFormat.KeySampleRate);
							// The output's rate follows the sample rate the decoder reports.
							if (this.SetPlaybackRate (sample_rate) != AudioStatusCode.Success)
								Log.Error (TAG, "Could not set playback rate to {0}", sample_rate);
						} else {
							Log.Error (TAG, "{0}: Output format has changed but is null, cannot reconfigure playback rate!", this.media_decoder_name);
						}
					} else if (output_index == (int)MediaCodecInfoState.TryAgainLater) {
						// TryAgainLater means nothing was decoded within the timeout.
						output_retries++;
					} else {
						output_retries++;
						Log.Warning (TAG, "{0}: DequeueOutputBuffer() return value: {1}", this.media_decoder_name, output_index);
					}
				}

				// WriteEOT runs whenever the loop did not give up on retries, including after a
				// stop request.
				if (output_retries >= MAX_OUTPUT_RETRIES) {
					Log.Error (TAG, "Unable to dequeue output buffer from mp3 decoder after {0} tries. Giving up!", output_retries);
					this.OnError (new SelbevioAudioError ("media decoder - timed out while trying to dequeue output buffer",
					                                  TrackPlaybackInfoError.DecoderError, stopPlayback: false));
				} else {
					this.WriteEOT ();
				}
			} catch (Exception e) {
				// Exceptions become listener errors; a read that made no stream progress gets its
				// own error code.
				TrackPlaybackInfoError error = TrackPlaybackInfoError.AudioError;
				if (e is NoProgressOnReadException) {
					Log.Error (TAG, "NoProgressOnReadException caught! description: {0}", e.Message);
					error = TrackPlaybackInfoError.StreamProgressTimedOut;
				} else if (e is Java.Lang.IllegalStateException) {
					Log.Error (TAG, "IllegalStateException caught! description: {0}, stack trace: {1}", e.Message, e.StackTrace);
				} else {
					Log.Error (TAG, "Unexpected exception caught! description: {0}, stack trace: {1}", e.Message, e.StackTrace);
				}
				this.OnError (new SelbevioAudioError (e, error, stopPlayback: false));
			} finally {
				// Stopping the decoder before OnAudioDecodeCompleted returns it to a state where
				// the next track's PerformStart can configure it again.
				this.media_decoder.Stop ();

				if (output_eos)
					this.OnAudioDecodeCompleted ();

				this.OnProcessAudioCompleted ();
			}
		}
	
		protected void OnReleased ()
		{
			if (Listener != null) {
				Listener.OnReleased (this);
			}
		}
		
		/// <summary>
		/// Runs when output reaches the end marker. After waiting for decoding to finish, a pending
		/// NextStream becomes current before the listener is told.
		/// </summary>
		protected void OnCompletion ()
		{
			// wait for ProcessAudio has written the last pcm byte to AudioTrack (i.e. no more pcm bytes us to write us left on our side)
	        // which is the condition that determines when we can set the writtenPcmBytes field - we need to know how many bytes we've written
    		// to our gapless track so we can calculate when to preload the new track and set the current buffer offset's offset/position 
    		// to the start frame of the next track
    		if (!this.done_processing.WaitOne (WAIT_FOR_DECODE_COMPLETE_TIMEOUT)) {
    			Log.Error (TAG, "Timed out while waiting for audio processing to finish. OnAudioDecodeCompleted()" +
    			           " hasn't been called for {0} ms", WAIT_FOR_DECODE_COMPLETE_TIMEOUT);
    		}

   
    		if (this.NextStream != null) {
            	this.LastSeekOffsetMsec = 0;
            	// Example: completing a track at position 180000 ms with a 240000 ms next track
            	// and no earlier offset moves the end marker to 420000 ms.
            	this.CurrTrackOffsetMsec += CurrentPosition;
            	this.Duration = NextStream.Track != null ? Convert.ToInt32 (NextStream.Track.Duration.TotalMilliseconds) : 0;
            	this.SetTrackEndMarker (CurrTrackOffsetMsec + Duration);
    			StreamQuality = FormatStreamQuality (NextStream);
    			// Assigning the new stream resets done_processing, since its decoding is under way
    			// or still to come.
    			this.CurrStream = NextStream;
    			this.NextStream = null;
            }
       	
			if (Listener != null) {
				Listener.OnCompletion (this);
			}
		}

		/// <summary>
		/// State is set to Prepared before notifying, so the listener sees the player as prepared
		/// inside the callback.
		/// </summary>
		protected void OnPrepared ()
		{
			this.State = AudioPlayerState.Prepared;
			
			if (Listener != null) {
				Listener.OnPrepared (this);
			}
		}

		protected void OnSeekComplete ()
		{
			if (Listener != null) {
				Listener.OnSeekComplete (this);
			}
		}

		protected void OnBufferingUpdate (int percent)
		{
			if (Listener != null) {
				Listener.OnBufferingUpdate (this, percent);
			}
		}

		protected bool OnInfo (IAudioInfo info)
		{
			if (Listener != null) {
				return Listener.OnInfo (this, info);
			}
			return false;
		}

		/// <summary>
		/// Returns the listener's answer for the first error; later errors return false without
		/// notifying.
		/// </summary>
		protected bool OnError (IAudioError error)
		{
			// only fire the first error that occurred, since it will put the player into an unhandled state
			// the listener will have to call Reset() before the player can be used again
			if (this.State != AudioPlayerState.Error) {
				this.State = AudioPlayerState.Error;
				
				if (Listener != null) {
					return Listener.OnError (this, error);
				}
			}
			return false;
		}
		#endregion


		#region Private Methods
		/// <summary>
		/// Runs on the ending processing thread after its decoder has stopped. For gapless
		/// continuation the extractor is rebound to NextStream and a new processing thread starts
		/// without touching output. Clearing audio_processing_thread first is what lets
		/// PerformStart create that thread.
		/// </summary>
		void OnAudioDecodeCompleted ()
		{
			// gapless playback: if AudioTrack is playing, no stop is pending and we prebufferered the
			// next track's bytes, re-initialize MediaExtractor with the next track and resume looping
			if (this.continue_processing && this.InGaplessPlaybackMode && this.NextStream != null && !this.NextStream.IsDisposed) {
				this.ReleaseMediaExtractor ();
				this.InitializeMediaExtractor (this.NextStream, true);
				this.media_extractor.SelectTrack (0);

				this.audio_processing_thread = null;
				this.PerformStart (this.NextStream, true);
			}

			// set our block that is waiting in Reset/StopProcessing/Release until we set the state
			this.done_processing.Set ();
		}

		void OnAudioExtractCompleted ()
		{
		}
		
		void OnProcessAudioCompleted ()
		{
		}

		void OnStreamSeekingOnline (AudioStream stream)
		{
			this.WaitWhileStreamIsSeeking (stream);
		}
		
		void OnStreamSeekingReady (AudioStream stream)
		{
			this.EndWaitForSeekingStream (stream);
		}
		
		void OnStreamSeekingError (AudioStream stream, TrackPlaybackInfoError error, Exception exception)
		{
			this.EndWaitForSeekingStream (stream);
		}

		/// <summary>
		/// Runs when the source starts an online seek. Only in Prepared does it close
		/// seeking_online, make the extractor wait for stream data, and listen for the stream's
		/// Ready or Error event, either of which ends the wait.
		/// </summary>
		void WaitWhileStreamIsSeeking (AudioStream stream)
		{
			bool raise_info = false;
			
			lock (this.resource_lock) {
				if (this.State == AudioPlayerState.Prepared) {
					this.seeking_online.Reset ();
					
					// makes the extractor block while waiting for the online stream data
					this.media_extractor.MediaSource.WaitForStreamLoad = true;
					
					stream.Ready += OnStreamSeekingReady;
					stream.Error += OnStreamSeekingError;
					
					raise_info = true;
				} else {
					Log.Warning (TAG, "About to seek online but SelbevioAudioPlayer is not in Prepared state, current state is {0}, another thread" +
					             " must have preempted us?", this.State);
				}
			}
			
			if (raise_info)
				this.OnInfo (buffering_start);
		}

		/// <summary>
		/// Opens the event before taking the lock, so a blocked processing loop continues even
		/// during teardown. buffering_end is reported on each call, including calls from
		/// StopProcessing.
		/// </summary>
		void EndWaitForSeekingStream (AudioStream stream)
		{
			// flag that means we can stop blocking, we're done
			this.seeking_online.Set ();

			lock (this.resource_lock) {
				if (this.State != AudioPlayerState.Uninitialized && this.State != AudioPlayerState.Uninitializing &&
				    this.State != AudioPlayerState.Reset &&
				    this.media_extractor != null) {
					
					// reset Mp3Extractor.WaitForStreamLoad to false, we're no longer waiting for online stream data
					this.media_extractor.MediaSource.WaitForStreamLoad = false;
				}
			}
			
			if (stream != null) {
				// cleanup event handlers
				stream.Ready -= OnStreamSeekingReady;
				stream.Error -= OnStreamSeekingError;
			}
			
			this.OnInfo (buffering_end);
		}

		/// <summary>
		/// Ignores progress from a stream that is no longer current. Unsubscribing before
		/// PerformStart keeps later progress events from starting playback a second time.
		/// </summary>
		void OnInitialStreamDownloadProgress (AudioStream stream)
		{
			if (CurrStream != stream || curr_stream == null) {
				Log.Warning (TAG, "OnInitialStreamDownloadProgress(), CurrStream != stream or CurrStream is currently null");
				return;
			}

			if (CurrStream.IsFullyLoaded || CurrStream.BytesBuffered > INTIAL_BYTES_NEEDED) {
				stream.DownloadProgress -= OnInitialStreamDownloadProgress;
				this.PerformStart (stream);
				this.OnInfo (buffering_end);
			}
		}

		/// <summary>
		/// Pauses the output without clearing is_playing, so OnWaitForStreamProgressEnd knows to
		/// resume.
		/// </summary>
		void OnWaitForStreamProgressBegin (AudioStream stream)
		{
			if (this.IsPlaying)
				this.PauseAudio ();

			this.OnInfo (this.buffering_start);
		}
		
		void OnWaitForStreamProgressEnd (AudioStream stream, WaitStatus status)
		{
			// Output resumes only on a successful wait while still marked as playing. Any other
			// status leaves it paused but still reports buffering end.
			if (status == WaitStatus.Success) {
				if (this.IsPlaying)
					this.PlayAudio ();
			}
			
			this.OnInfo (this.buffering_end);
		}
		#endregion
	}
}
