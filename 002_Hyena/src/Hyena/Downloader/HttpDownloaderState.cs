using System;
using System.Net;

namespace Hyena.Downloader
{
	/// <summary>
	/// Progress and outcome of one HttpDownloader run. Buffer holds the latest chunk while the
	/// body is being read.
	/// </summary>
	public class HttpDownloaderState
	{
		internal BufferHttpRequestState RequestState { get; set; }

		public long TotalBytesRead { get; internal set; }
		public long TotalBytesExpected { get; internal set; }
		public bool Success { get; internal set; }
		public Exception FailureException { get; internal set; }
		public HttpStatusCode Status { get; internal set; }

		public double PercentComplete {
			get { return TotalBytesExpected > 0 ? (double)TotalBytesRead / TotalBytesExpected : 0; }
		}

		public Buffer Buffer {
			get { return RequestState == null ? null : RequestState.Buffer; }
		}

		public override string ToString ()
		{
			return String.Format ("Success={0} Status={1} {2}/{3} bytes ({4:0.0}%){5}", Success, (int)Status,
				TotalBytesRead, TotalBytesExpected, PercentComplete * 100,
				FailureException == null ? String.Empty : " Exception=" + FailureException.Message);
		}
	}
}
