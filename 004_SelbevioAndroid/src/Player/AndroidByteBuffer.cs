/*
 * Puts the IMediaBuffer operations onto a Java NIO ByteBuffer supplied through Buffer, which must
 * be set before any other call. Writes are cut to the space remaining, logging when data is
 * dropped, and are then flipped so the same buffer can be read back.
 */
using System;
using System.Linq;
using Android.Media;
using Hyena;
using Java.Nio;
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Player
{
	public class AndroidByteBuffer : IMediaBuffer
	{
		const string TAG = "AndroidByteBuffer";
		private ByteBuffer buffer;

		public AndroidByteBuffer ()
		{
		}

		public ByteBuffer Buffer {
			get {
				return buffer;
			}
			set {
				buffer = value;
			}
		}

		#region IMediaBuffer implementation

		public void Clear ()
		{
			buffer.Clear ();
		}

		public void Get (byte[] dst, int dstOffset, int byteCount)
		{
			buffer.Get (dst, dstOffset, byteCount);
		}

		public void Put (byte[] src, int srcOffset, int byteCount)
		{
			if (buffer.Remaining () < byteCount) {
				Log.Error (TAG, "Requested Put() byte count {0} is greater than bytes remaining in buffer {1}",
					byteCount, buffer.Remaining ());
			}

			buffer.Put (src, srcOffset, Math.Min (byteCount, buffer.Remaining ()));
			// Flip sets limit to position and position to 0: putting 30 bytes into an empty buffer
			// leaves those 30 bytes readable from index 0.
			buffer.Flip ();
		}

		public void PutMediaData (int offset, byte[] header, int headerSize, byte[] data, int dataSize)
		{
			if (offset > 0) {
				// An offset of 0 or less keeps the current position.
				buffer.Position (offset);
			}
			if (buffer.Remaining () < headerSize + dataSize) {
				Log.Error (TAG, "Requested Put() header size + data size {0} is greater than bytes remaining in buffer {1}",
					headerSize + dataSize, buffer.Remaining ());
			}
			// Only the data part is cut to fit; the header is always written in full.
			buffer.Put (header, 0, headerSize);
			buffer.Put (data, 0, Math.Min (dataSize, buffer.Remaining ()));
			buffer.Flip ();
		}

		public void Peek (byte[] dst, int dstOffset, int byteCount)
		{
			int position = buffer.Position ();
			Get (dst, dstOffset, byteCount);
			// Restoring the position keeps the limit, so a later Get sees the whole buffer.
			buffer.Position (position);
		}
		#endregion
	}
}
