// Stand-in of the Android platform: java.nio.ByteBuffer over a managed byte array.
using System;
using Android.Runtime;

namespace Java.Nio {

	[Register ("java/nio/ByteBuffer", DoNotGenerateAcw=true)]
	public class ByteBuffer : Buffer {

		readonly byte [] array;

		ByteBuffer (byte [] array)
			: base (array.Length)
		{
			this.array = array;
		}

		// The bytes behind the buffer, for the platform's own codecs.
		internal byte [] Bytes {
			get { return array; }
		}

		public static ByteBuffer Allocate (int capacity)
		{
			if (capacity < 0)
				throw new Java.Lang.IllegalArgumentException ("capacity < 0: " + capacity);
			return new ByteBuffer (new byte [capacity]);
		}

		// Shares the array: later changes to either show in both.
		public static ByteBuffer Wrap (byte [] array)
		{
			return new ByteBuffer (array);
		}

		public virtual ByteBuffer Get (byte [] dst)
		{
			return Get (dst, 0, dst.Length);
		}

		public virtual ByteBuffer Get (byte [] dst, int offset, int length)
		{
			if (length > Remaining ())
				throw new BufferUnderflowException ();
			Array.Copy (array, position, dst, offset, length);
			position += length;
			return this;
		}

		public virtual ByteBuffer Put (byte [] src, int offset, int length)
		{
			if (length > Remaining ())
				throw new BufferOverflowException ();
			Array.Copy (src, offset, array, position, length);
			position += length;
			return this;
		}
	}
}
