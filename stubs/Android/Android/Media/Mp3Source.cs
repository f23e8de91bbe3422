// Stand-in of the Android platform: the MP3 a MediaPlayer plays, decoded with the NLayer package. A source
// with a length is decoded as a file (duration and seeking); a stream (a live radio's) frame by frame as it
// comes.
using System;
using System.IO;
using NLayer;

namespace Android.Media {

	sealed class Mp3Source {

		readonly MpegFile file;
		readonly System.IO.Stream stream;
		readonly MpegFrameDecoder frames;
		readonly byte [] frame = new byte [4096];
		int frame_bytes;

		public Mp3Source (System.IO.Stream source)
		{
			if (source.CanSeek) {
				file = new MpegFile (source);
				SampleRate = file.SampleRate;
				Channels = file.Channels;
				return;
			}
			stream = source;
			frames = new MpegFrameDecoder ();
			if (!NextFrame ())
				throw new InvalidDataException ("no MPEG audio in the stream");
			var first = MpegAudioFrame.Parse (frame, 0, frame_bytes);
			SampleRate = first.SampleRate;
			Channels = first.ChannelMode == MpegChannelMode.Mono ? 1 : 2;
		}

		public int SampleRate { get; private set; }

		public int Channels { get; private set; }

		public bool CanSeek {
			get { return file != null; }
		}

		// -1 for a stream.
		public int DurationMsec {
			get { return file != null ? (int) file.Duration.TotalMilliseconds : -1; }
		}

		public void Seek (int msec)
		{
			if (file != null)
				file.Time = TimeSpan.FromMilliseconds (msec);
		}

		// Interleaved samples into the buffer (room for a frame's at least); 0 at the end.
		public int ReadSamples (float [] buffer)
		{
			if (file != null)
				return file.ReadSamples (buffer, 0, buffer.Length);
			while (frame_bytes > 0 || NextFrame ()) {
				var next = MpegAudioFrame.Parse (frame, 0, frame_bytes);
				frame_bytes = 0;
				int count = frames.DecodeFrame (next, buffer, 0);
				if (count > 0)
					return count;
			}
			return 0;
		}

		// Reads up to the next frame header and the frame after it; false at the stream's end.
		bool NextFrame ()
		{
			int length = -1;
			do {
				if (!ReadFully (frame, 0, 1))
					return false;
				if (frame [0] != 0xFF)
					continue;
				if (!ReadFully (frame, 1, 3))
					return false;
				length = MpegAudioFrame.LengthAt (frame, 0, 4);
			} while (frame [0] != 0xFF || length < 4 || length > frame.Length);
			if (!ReadFully (frame, 4, length - 4))
				return false;
			frame_bytes = length;
			return true;
		}

		bool ReadFully (byte [] buffer, int offset, int count)
		{
			while (count > 0) {
				int n = stream.Read (buffer, offset, count);
				if (n <= 0)
					return false;
				offset += n;
				count -= n;
			}
			return true;
		}
	}
}
