using System;
using System.Net;

namespace Hyena.Net
{
	/// <summary>
	/// A failed request, with the response when there was one.
	/// </summary>
	public class HttpWebException : Exception
	{
		public HttpWebException (string message, WebExceptionStatus status, IHttpWebResponse response)
			: this (message, null, status, response)
		{
		}

		public HttpWebException (string message, Exception inner, WebExceptionStatus status, IHttpWebResponse response)
			: base (message, inner)
		{
			Status = status;
			Response = response;
		}

		public WebExceptionStatus Status { get; private set; }
		public IHttpWebResponse Response { get; private set; }
	}
}
