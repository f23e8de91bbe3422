/*
 * Adapts System.Net's HttpWebRequest and HttpWebResponse to IHttpWebRequest and IHttpWebResponse
 * by forwarding each property and call to the wrapped object. The constructor is private, so
 * outside code uses Create. The HttpWebRequest is built for the URI at once, so properties set
 * afterwards go straight to it.
 */
using System;
using System.IO;
using System.Net;

namespace Hyena.Net
{
	/// <summary>
	/// IHttpWebRequest over System.Net's HttpWebRequest; used for sessions with cookies. Failures
	/// come out of EndGetResponse as HttpWebException, carrying the error response when the server
	/// sent one.
	/// </summary>
	public class ManagedHttpWebRequest : IHttpWebRequest
	{
		readonly HttpWebRequest request;

		ManagedHttpWebRequest (Uri uri)
		{
			request = WebRequest.CreateHttp (uri);
		}

		public static IHttpWebRequest Create (Uri uri)
		{
			return new ManagedHttpWebRequest (uri);
		}

		public Uri RequestUri { get { return request.RequestUri; } }
		public string Method { get { return request.Method; } set { request.Method = value; } }
		public string ContentType { get { return request.ContentType; } set { request.ContentType = value; } }
		public string UserAgent { get { return request.UserAgent; } set { request.UserAgent = value; } }
		public WebHeaderCollection Headers { get { return request.Headers; } set { request.Headers = value; } }
		public CookieContainer CookieContainer { get { return request.CookieContainer; } set { request.CookieContainer = value; } }
		public bool AllowAutoRedirect { get { return request.AllowAutoRedirect; } set { request.AllowAutoRedirect = value; } }
		public long ContentLength { get { return request.ContentLength; } set { request.ContentLength = value; } }
		public bool KeepAlive { get { return request.KeepAlive; } set { request.KeepAlive = value; } }
		public IWebProxy Proxy { get { return request.Proxy; } set { request.Proxy = value; } }
		public DecompressionMethods AutomaticDecompression {
			get { return request.AutomaticDecompression; }
			set { request.AutomaticDecompression = value; }
		}
		/// <summary>
		/// Stored here only; unlike the other properties, it is not passed on to the wrapped
		/// HttpWebRequest.
		/// </summary>
		public ResponsePriority ResponsePriority { get; set; }

		public void Abort ()
		{
			request.Abort ();
		}

		/// <summary>
		/// The request and response stages pass straight through, so the caller's AsyncCallback and
		/// state reach System.Net unchanged.
		/// </summary>
		public IAsyncResult BeginGetRequestStream (AsyncCallback callback, object state)
		{
			return request.BeginGetRequestStream (callback, state);
		}

		public Stream EndGetRequestStream (IAsyncResult asyncResult)
		{
			return request.EndGetRequestStream (asyncResult);
		}

		public IAsyncResult BeginGetResponse (AsyncCallback callback, object state)
		{
			return request.BeginGetResponse (callback, state);
		}

		/// <summary>
		/// A WebException is rethrown as HttpWebException with the same message and status and the
		/// original as inner exception. Its response is wrapped only when it is an HttpWebResponse;
		/// otherwise, as when no response arrived, the new exception's Response is null.
		/// </summary>
		public IHttpWebResponse EndGetResponse (IAsyncResult asyncResult)
		{
			try {
				return new ManagedHttpWebResponse ((HttpWebResponse)request.EndGetResponse (asyncResult));
			} catch (WebException e) {
				var response = e.Response as HttpWebResponse;
				throw new HttpWebException (e.Message, e, e.Status, response == null ? null : new ManagedHttpWebResponse (response));
			}
		}
	}

	public class ManagedHttpWebResponse : IHttpWebResponse
	{
		/// <summary>
		/// Every member reads from this object. Close releases it, and GetResponseStream gives its
		/// body stream.
		/// </summary>
		readonly HttpWebResponse response;

		public ManagedHttpWebResponse (HttpWebResponse response)
		{
			this.response = response;
		}

		public string CharacterSet { get { return response.CharacterSet; } }
		public long ContentLength { get { return response.ContentLength; } }
		public string ContentType { get { return response.ContentType; } }
		public WebHeaderCollection Headers { get { return response.Headers; } }
		public Uri ResponseUri { get { return response.ResponseUri; } }
		public HttpStatusCode StatusCode { get { return response.StatusCode; } }
		public string StatusDescription { get { return response.StatusDescription; } }

		public Stream GetResponseStream ()
		{
			return response.GetResponseStream ();
		}

		public void Close ()
		{
			response.Close ();
		}
	}
}
