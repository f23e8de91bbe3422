using System;
using System.Net;

namespace Hyena.Net.Http
{
	/// <summary>
	/// Status line and headers of a response, as HttpResponseParser reads them.
	/// </summary>
	public class HttpResponse
	{
		public HttpResponse ()
		{
			Headers = new WebHeaderCollection ();
		}

		public HttpStatusCode StatusCode { get; set; }
		public string StatusDescription { get; set; }
		public WebHeaderCollection Headers { get; private set; }

		/// <summary>
		/// The Content-Length header, or -1 when there is none.
		/// </summary>
		public long ContentLength {
			get {
				long length;
				return Int64.TryParse (Headers["Content-Length"], out length) ? length : -1;
			}
		}
	}
}
