/*
 * Checks BlockingRingBuffer: with Blocking set, a read waits for data and a write waits for room.
 * Consumed bytes can be restored until new writes overwrite them, and Dispose wakes a blocked
 * reader with ObjectDisposedException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Hyena.Collections;
using Xunit;

namespace Selbevio.Tests
{
	public class RingBufferTests
	{
		[Fact]
		public void BlockingReadWaitsForProducer ()
		{
			var buffer = new BlockingRingBuffer (8) { Blocking = true };
			var data = new byte [4];

			var reader = Task.Run (() => buffer.Read (data, 0, 4));
			// With the buffer empty, the read must still be pending after 200 ms.
			Assert.False (reader.Wait (200));
			buffer.Write (new byte [] { 1, 2, 3 }, 0, 3);

			Assert.True (reader.Wait (5000));
			// The read returns once some bytes arrive, giving 3 of the 4 asked for and leaving
			// data[3] zero.
			Assert.Equal (3, reader.Result);
			Assert.Equal (new byte [] { 1, 2, 3, 0 }, data);
		}

		[Fact]
		public void BlockingWriteWaitsForRoom ()
		{
			var buffer = new BlockingRingBuffer (4) { Blocking = true };
			// Six bytes cannot fit in four slots, so the writer stays blocked until a read frees
			// room.
			var writer = Task.Run (() => buffer.Write (new byte [] { 1, 2, 3, 4, 5, 6 }, 0, 6));
			Assert.False (writer.Wait (200));

			var data = new byte [6];
			int read = buffer.Read (data, 0, 6);
			Assert.True (writer.Wait (5000));
			// The first read gets what was buffered; the second picks up the bytes the unblocked
			// writer added.
			read += buffer.Read (data, read, 6 - read);

			Assert.Equal (6, read);
			Assert.Equal (new byte [] { 1, 2, 3, 4, 5, 6 }, data);
		}

		[Fact]
		public void ConsumedBytesCanBeRestoredUntilOverwritten ()
		{
			var buffer = new BlockingRingBuffer (8);
			buffer.Write (new byte [] { 1, 2, 3, 4, 5, 6 }, 0, 6);
			buffer.Read (new byte [4], 0, 4);

			// Reading 4 of the 6 bytes leaves those 4 in the buffer as restorable.
			Assert.Equal (4, buffer.ReadsRestorable);
			// Restoring 3 moves the read point back to byte 2, so 3 restored plus 2 unread give
			// the 5 bytes 2 to 6.
			Assert.Equal (3, buffer.RestoreBytes (3));
			var data = new byte [5];
			Assert.Equal (5, buffer.Read (data, 0, 5));
			Assert.Equal (new byte [] { 2, 3, 4, 5, 6 }, data);

			buffer.Write (new byte [] { 7, 8, 9, 10, 11 }, 0, 5);
			// Six consumed bytes plus five new ones need 11 slots in 8, so the 3 oldest consumed
			// bytes are overwritten, leaving 3 restorable.
			Assert.Equal (3, buffer.ReadsRestorable);
			// ConsumeBytes skips 2 of the 5 unread bytes without copying them out, leaving 3.
			Assert.Equal (2, buffer.ConsumeBytes (2));
			Assert.Equal (3, buffer.ReadsAvailable);

			buffer.Clear ();
			Assert.Equal (0, buffer.ReadsAvailable);
			// Clear drops restorable bytes as well as unread ones.
			Assert.Equal (0, buffer.RestoreBytes (1));
		}

		[Fact]
		public void DisposeWakesBlockedReader ()
		{
			var buffer = new BlockingRingBuffer (8) { Blocking = true };
			var reader = Task.Run (() => buffer.Read (new byte [1], 0, 1));
			Thread.Sleep (100);

			buffer.Dispose ();

			// The ObjectDisposedException raised in the blocked read reaches the test wrapped in
			// the task's AggregateException.
			var e = Assert.Throws<AggregateException> (() => reader.Wait (5000));
			Assert.Equal ("RingBuffer", ((ObjectDisposedException)e.InnerException).ObjectName);
		}
	}
}
