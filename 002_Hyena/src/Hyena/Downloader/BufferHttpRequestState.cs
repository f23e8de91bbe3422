/*
 * Request state that reads a response into one fixed-size byte array allocated in the constructor,
 * instead of a growing buffer.
 */
using System;

using Hyena.Net;

namespace Hyena.Downloader
{
	public class BufferHttpRequestState : HttpRequestState
	{
		private Buffer buffer;

		public BufferHttpRequestState (int length)
		{
			this.buffer = new Buffer { Data = new byte[length] };
		}

		public Buffer Buffer { get { return this.buffer; } }

		public override byte[] ResponseBuffer {
			get {
				return this.buffer.Data;
			}
		}

		public override byte[] ResponseDataRaw {
			get {
				return this.buffer.Data;
			}
		}

		public override void AllocateResponseBuffer ()
		{
			// Do nothing here
		}

		public override void FlushResponseBuffer (int bytesRead)
		{
			// Only the byte count is recorded, because the data already sits in the array.
			this.buffer.Length = bytesRead;
		}

		public override void FinalizeResponseBuffer ()
		{
			this.buffer = null;
		}

		/// <summary>
		/// Every read targets offset 0 and the full array length.
		/// </summary>
		public override int NextResponseReadOffset { get { return 0; } }

		public override int NextResponseReadSize {
			get {
				return this.buffer.Data.Length;
			}
		}
	}
}
