using System;
using System.IO;

namespace Hyena.Net
{
	/// <summary>
	/// Collects the whole response body in memory; ResponseDataRaw holds it once reading ends.
	/// </summary>
	public class MemoryHttpRequestState : HttpRequestState
	{
		const int ReadSize = 16 * 1024;

		byte [] buffer;
		MemoryStream data;
		byte [] data_raw;

		public MemoryHttpRequestState ()
		{
		}

		public override byte [] ResponseBuffer {
			get { return buffer; }
		}

		public override byte [] ResponseDataRaw {
			get { return data_raw; }
		}

		public override int NextResponseReadOffset {
			get { return 0; }
		}

		public override int NextResponseReadSize {
			get { return buffer.Length; }
		}

		/// <summary>
		/// Called at the start of each attempt, so a retry starts from an empty body.
		/// </summary>
		public override void AllocateResponseBuffer ()
		{
			buffer = new byte [ReadSize];
			data = new MemoryStream (ResponseExpectedLength > 0 ? ResponseExpectedLength : ReadSize);
			data_raw = null;
		}

		public override void FlushResponseBuffer (int bytesRead)
		{
			data.Write (buffer, 0, bytesRead);
		}

		public override void FinalizeResponseBuffer ()
		{
			if (data != null) {
				data_raw = data.ToArray ();
				data = null;
			}
			buffer = null;
		}
	}
}
