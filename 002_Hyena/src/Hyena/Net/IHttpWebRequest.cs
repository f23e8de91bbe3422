/*
 * Puts an HTTP web request behind an interface. It carries the usual request and connection
 * properties, an extra ResponsePriority setting, and Abort. The asynchronous Begin/End pairs fetch
 * the request stream and the response.
 */
using System;
using System.IO;
using System.Net;

namespace Hyena.Net
{
	public interface IHttpWebRequest
	{
		// Unwrap these requests for consumers.
		Uri RequestUri { get; }
		String Method { get; set; }
		string ContentType { get; set; }
		String UserAgent { get; set; }
		WebHeaderCollection Headers {get;set;}
		CookieContainer CookieContainer {get;set;}
		bool AllowAutoRedirect {get;set;}
		long ContentLength {get;set;}
		bool KeepAlive {get;set;}
		IWebProxy Proxy {get;set;}
		DecompressionMethods AutomaticDecompression {get;set;}
		ResponsePriority ResponsePriority {get;set;}
		
		// Delegated methods.
		void Abort();
		IAsyncResult BeginGetRequestStream(AsyncCallback callback, Object state);
		Stream EndGetRequestStream(IAsyncResult asyncResult);
		/// <summary>
		/// Each End call takes the IAsyncResult from its matching Begin call. EndGetResponse yields
		/// the IHttpWebResponse interface rather than a concrete response.
		/// </summary>
		IAsyncResult BeginGetResponse(AsyncCallback callback, Object state);
		IHttpWebResponse EndGetResponse(IAsyncResult asyncResult);
	}
}
