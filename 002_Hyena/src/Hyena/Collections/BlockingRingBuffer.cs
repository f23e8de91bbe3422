using System;
using System.Threading;

namespace Hyena.Collections
{
	/// <summary>
	/// A byte ring buffer between one producer and one consumer thread. Bytes already read stay
	/// restorable (RestoreBytes steps back into them) until new writes overwrite them. With
	/// Blocking set, Read waits for data and Write waits for room; disposing wakes both, which then
	/// throw ObjectDisposedException ("RingBuffer"). A Clear drops what a waiting Write has left.
	/// </summary>
	public class BlockingRingBuffer : IDisposable
	{
		readonly object monitor = new object ();
		readonly byte [] buffer;
		// Totals since the last Clear: bytes written, bytes read, and the oldest byte still
		// restorable.
		long written;
		long read;
		long restore_floor;
		long clears;
		bool disposed;

		public BlockingRingBuffer (int size)
		{
			buffer = new byte [size];
		}

		public bool Blocking { get; set; }

		public int Size {
			get { return buffer.Length; }
		}

		public long ReadsAvailable {
			get { lock (monitor) { return written - read; } }
		}

		public long ReadsRestorable {
			get { lock (monitor) { return read - Math.Max (restore_floor, written - buffer.Length); } }
		}

		void CheckDisposed ()
		{
			if (disposed) {
				throw new ObjectDisposedException ("RingBuffer");
			}
		}

		/// <summary>
		/// Returns the number of bytes written: all of them when blocking (unless a Clear came
		/// meanwhile: the rest belonged before it), otherwise as many as there was room for.
		/// </summary>
		public int Write (byte [] data, int offset, int count)
		{
			int total = 0;
			lock (monitor) {
				long cleared = clears;
				while (total < count && clears == cleared) {
					CheckDisposed ();
					int room = (int)(buffer.Length - (written - read));
					if (room == 0) {
						if (!Blocking) {
							break;
						}
						Monitor.Wait (monitor);
						continue;
					}
					int start = (int)(written % buffer.Length);
					int length = Math.Min (Math.Min (room, count - total), buffer.Length - start);
					Array.Copy (data, offset + total, buffer, start, length);
					written += length;
					total += length;
					Monitor.PulseAll (monitor);
				}
			}
			return total;
		}

		/// <summary>
		/// Copies up to count bytes out. When blocking, waits until at least one byte is there;
		/// otherwise an empty buffer gives 0.
		/// </summary>
		public int Read (byte [] data, int offset, int count)
		{
			lock (monitor) {
				while (true) {
					CheckDisposed ();
					if (written > read || !Blocking || count == 0) {
						break;
					}
					Monitor.Wait (monitor);
				}
				int total = 0;
				while (total < count && read < written) {
					int start = (int)(read % buffer.Length);
					int length = (int)Math.Min (Math.Min (count - total, written - read), buffer.Length - start);
					Array.Copy (buffer, start, data, offset + total, length);
					read += length;
					total += length;
				}
				Monitor.PulseAll (monitor);
				return total;
			}
		}

		/// <summary>
		/// Skips forward over up to n available bytes; returns how many were skipped.
		/// </summary>
		public int ConsumeBytes (int n)
		{
			lock (monitor) {
				CheckDisposed ();
				int consumed = (int)Math.Min (n, written - read);
				read += consumed;
				Monitor.PulseAll (monitor);
				return consumed;
			}
		}

		/// <summary>
		/// Steps back over up to n restorable bytes, so they are read again; returns how many.
		/// </summary>
		public int RestoreBytes (int n)
		{
			lock (monitor) {
				CheckDisposed ();
				int restored = (int)Math.Min (n, read - Math.Max (restore_floor, written - buffer.Length));
				read -= restored;
				return restored;
			}
		}

		/// <summary>
		/// Drops every byte, available and restorable.
		/// </summary>
		public void Clear ()
		{
			lock (monitor) {
				read = restore_floor = written;
				clears++;
				Monitor.PulseAll (monitor);
			}
		}

		public void Dispose ()
		{
			lock (monitor) {
				disposed = true;
				Monitor.PulseAll (monitor);
			}
		}
	}
}
