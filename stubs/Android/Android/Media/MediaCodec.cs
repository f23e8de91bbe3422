// Stand-in of the Android platform: android.media.MediaCodec. Decoding is a device's work, so
// this codec makes no samples: each queued input comes out as an empty output buffer with the
// input's time and flags, so a caller's loop runs to the end of its stream.
using System.Collections.Generic;
using Android.Runtime;
using Java.Nio;

namespace Android.Media {

	[Register ("android/media/MediaCodec", DoNotGenerateAcw=true)]
	public sealed class MediaCodec : Java.Lang.Object {

		const int BufferCount = 4;
		const int InputBufferSize = 65536;

		readonly object sync = new object ();
		readonly Queue<int> free_inputs = new Queue<int> ();
		readonly Queue<BufferInfo> pending_outputs = new Queue<BufferInfo> ();
		readonly bool [] output_taken = new bool [BufferCount];
		ByteBuffer [] input_buffers;
		ByteBuffer [] output_buffers;
		MediaFormat format;
		bool started;
		bool released;

		MediaCodec (string type)
		{
			Name = "stand-in." + type;
		}

		public string Name { get; private set; }

		public MediaFormat OutputFormat {
			get { return format; }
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
					output_buffers [i] = ByteBuffer.Allocate (0);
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
				pending_outputs.Enqueue (new BufferInfo { PresentationTimeUs = presentationTimeUs, Flags = flags });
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
				var next = pending_outputs.Dequeue ();
				info.Size = 0;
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

		void Reset ()
		{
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
		}
	}
}
