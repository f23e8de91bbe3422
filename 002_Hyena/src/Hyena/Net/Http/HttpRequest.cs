/*
 * Holds a target URI and method, with an empty header collection that callers fill in before
 * sending.
 */
using System;
using System.Net;

namespace Hyena.Net.Http
{
	public class HttpRequest
	{
		public HttpRequest (Uri uri, string method)
		{
			Uri = uri;
			Method = method;
			Headers = new WebHeaderCollection ();
		}

		public Uri Uri { get; private set; }
		public string Method { get; private set; }
		public WebHeaderCollection Headers { get; private set; }
	}
}
