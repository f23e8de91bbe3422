// Stand-in of the Android platform: android.media.MediaCodec. The MP3 decoder ("audio/mpeg")
// decodes each queued input, MPEG audio frames, with the NLayer package into 16-bit stereo PCM
// that comes out in the next output buffer with the input's time and flags. Other types make no
// samples: each input comes out as an empty output buffer, so a caller's loop runs to its end.
using System.Collections.Generic;
using Android.Runtime;
using Java.Nio;

namespace Android.Media {

	[Register ("android/media/MediaCodec", DoNotGenerateAcw=true)]
	public sealed class MediaCodec : Java.Lang.Object {

		const int BufferCount = 4;
		const int InputBufferSize = 65536;
		const int OutputBufferSize = 65536;

		readonly object sync = new object ();
		readonly Queue<int> free_inputs = new Queue<int> ();
		readonly Queue<BufferInfo> pending_outputs = new Queue<BufferInfo> ();
		readonly bool [] output_taken = new bool [BufferCount];
		ByteBuffer [] input_buffers;
		ByteBuffer [] output_buffers;
		MediaFormat format;
		NLayer.MpegFrameDecoder mp3;
		float [] samples;
		MediaFormat output_format;
		bool format_announced;
		bool started;
		bool released;

		MediaCodec (string type)
		{
			Name = "stand-in." + type;
			if (type == "audio/mpeg")
				mp3 = new NLayer.MpegFrameDecoder ();
		}

		public string Name { get; private set; }

		// What the decoder puts out: its input's format until the first frame tells its rate, then
		// 16-bit stereo at that rate (announced once by OutputFormatChanged).
		public MediaFormat OutputFormat {
			get { return output_format ?? format; }
		}

		public static MediaCodec CreateDecoderByType (string type)
		{
			return new MediaCodec (type);
		}

		public void Configure (MediaFormat format, Android.Views.Surface surface, MediaCrypto crypto, MediaCodecConfigFlags flags)
		{
			lock (sync) {
				if (started || released)
					throw new Java.Lang.IllegalStateException ("configure in the wrong state");
				this.format = format;
			}
		}

		public void Start ()
		{
			lock (sync) {
				if (format == null || released)
					throw new Java.Lang.IllegalStateException ("start before configure");
				input_buffers = new ByteBuffer [BufferCount];
				output_buffers = new ByteBuffer [BufferCount];
				for (int i = 0; i < BufferCount; i++) {
					input_buffers [i] = ByteBuffer.Allocate (InputBufferSize);
					output_buffers [i] = ByteBuffer.Allocate (mp3 != null ? OutputBufferSize : 0);
				}
				started = true;
				Reset ();
			}
		}

		public ByteBuffer [] GetInputBuffers ()
		{
			lock (sync) {
				CheckStarted ();
				return input_buffers;
			}
		}

		public ByteBuffer [] GetOutputBuffers ()
		{
			lock (sync) {
				CheckStarted ();
				return output_buffers;
			}
		}

		// An input buffer's index, or TryAgainLater when all are queued.
		public int DequeueInputBuffer (long timeoutUs)
		{
			lock (sync) {
				CheckStarted ();
				return free_inputs.Count > 0 ? free_inputs.Dequeue () : (int) MediaCodecInfoState.TryAgainLater;
			}
		}

		public void QueueInputBuffer (int index, int offset, int size, long presentationTimeUs, MediaCodecBufferFlags flags)
		{
			lock (sync) {
				CheckStarted ();
				var info = new BufferInfo { PresentationTimeUs = presentationTimeUs, Flags = flags };
				if (mp3 != null)
					info.Pcm = Decode (input_buffers [index].Bytes, offset, size);
				pending_outputs.Enqueue (info);
				free_inputs.Enqueue (index);
			}
		}

		public int DequeueOutputBuffer (BufferInfo info, long timeoutUs)
		{
			lock (sync) {
				CheckStarted ();
				int index = System.Array.IndexOf (output_taken, false);
				if (pending_outputs.Count == 0 || index < 0)
					return (int) MediaCodecInfoState.TryAgainLater;
				if (output_format != null && !format_announced) {
					format_announced = true;
					return (int) MediaCodecInfoState.OutputFormatChanged;
				}
				var next = pending_outputs.Dequeue ();
				info.Size = 0;
				if (next.Pcm != null) {
					var output = output_buffers [index];
					System.Array.Copy (next.Pcm, output.Bytes, next.Pcm.Length);
					output.Clear ();
					output.Position (0);
					info.Size = next.Pcm.Length;
				}
				info.PresentationTimeUs = next.PresentationTimeUs;
				info.Flags = next.Flags;
				output_taken [index] = true;
				return index;
			}
		}

		public void ReleaseOutputBuffer (int index, bool render)
		{
			lock (sync) {
				CheckStarted ();
				output_taken [index] = false;
			}
		}

		public void Flush ()
		{
			lock (sync) {
				CheckStarted ();
				Reset ();
			}
		}

		public void Stop ()
		{
			lock (sync)
				started = false;
		}

		public void Release ()
		{
			lock (sync) {
				started = false;
				released = true;
			}
		}

		// The frames in data [offset, offset + size) as interleaved 16-bit stereo samples.
		byte [] Decode (byte [] data, int offset, int size)
		{
			var pcm = new System.IO.MemoryStream ();
			int end = offset + size;
			while (offset < end) {
				var frame = MpegAudioFrame.Parse (data, offset, end - offset);
				if (frame == null)
					break;
				if (samples == null)
					samples = new float [1152 * 2];
				int count = mp3.DecodeFrame (frame, samples, 0);
				if (output_format == null)
					output_format = MediaFormat.CreateAudioFormat ("audio/raw", frame.SampleRate, 2);
				bool mono = frame.ChannelMode == NLayer.MpegChannelMode.Mono;
				// A frame whose bit reservoir went with a flush (the first ones after a seek) decodes
				// to nothing in NLayer; a device's decoder gives it as silence, so it keeps its time.
				if (count == 0) {
					count = frame.SampleCount * (mono ? 1 : 2);
					System.Array.Clear (samples, 0, count);
				}
				for (int i = 0; i < count; i++) {
					short value = (short) System.Math.Max (short.MinValue, System.Math.Min (short.MaxValue, samples [i] * 32767f));
					for (int copies = mono ? 2 : 1; copies > 0; copies--) {
						pcm.WriteByte ((byte) value);
						pcm.WriteByte ((byte) (value >> 8));
					}
				}
				offset += frame.FrameLength;
			}
			return pcm.ToArray ();
		}

		void Reset ()
		{
			if (mp3 != null)
				mp3.Reset ();
			free_inputs.Clear ();
			pending_outputs.Clear ();
			for (int i = 0; i < BufferCount; i++) {
				free_inputs.Enqueue (i);
				output_taken [i] = false;
			}
		}

		void CheckStarted ()
		{
			if (!started)
				throw new Java.Lang.IllegalStateException ("codec not started");
		}

		[Register ("android/media/MediaCodec$BufferInfo", DoNotGenerateAcw=true)]
		public sealed class BufferInfo : Java.Lang.Object {

			public MediaCodecBufferFlags Flags { get; set; }
			public long PresentationTimeUs { get; set; }
			public int Size { get; set; }

			// The decoded samples waiting for an output buffer.
			internal byte [] Pcm { get; set; }
		}
	}
}
