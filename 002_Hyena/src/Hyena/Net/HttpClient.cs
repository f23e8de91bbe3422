/*
 * Sends asynchronous HTTP requests and carries each one through timeouts, retries and completion
 * callbacks. Every PerformHttp overload builds or takes an HttpRequestState, and that same state
 * object is reused for every retry. The core PerformHttp builds a fresh request, writes any body,
 * and then arms a timeout. HttpResponseCallback and HttpResponseStreamReadCallback read the body
 * chunk by chunk and push the deadline forward on each chunk. HandleFailure either calls
 * PerformHttp again on the same state or finishes it. Every path that finishes ends in
 * OnAfterPerformHttp. The timeout timer, the timeout handler and the callbacks coordinate by
 * locking the state object.
 */
using System;
using Hyena;
using System.Net;
using System.Text;
using System.Threading;
using System.IO;
using System.Text.RegularExpressions;

using Hyena.Net.Android;

namespace Hyena.Net
{
	/// <summary>
	/// Client-wide settings are copied into each new request state, so changing them later does not
	/// affect requests already created.
	/// </summary>
	public class HttpClient
	{
		private const string TAG = "HttpClient";
		
		public HttpClient ()
		{
			DefaultResponseTimeout = TimeSpan.FromSeconds (30);
			// RequestRetryCount is incremented before it is compared with this limit, so 3 means
			// three attempts in total. For example, with a limit of 3, the first failure gives 1 <
			// 3 and retries, the second gives 2 < 3 and retries, and the third gives 3, which is
			// not below 3, so the request fails for good.
			DefaultMaxRequestRetryCount = 3;
			// A final response with one of these statuses is retried after sleeping for
			// RequestRetryStatusCodesWaitTime. Setting this to null turns off status-based
			// retries, because HandleFailure checks for null.
			RequestRetryStatusCodes = new HttpStatusCode [] { 
				HttpStatusCode.NotFound, 
				HttpStatusCode.InternalServerError, 
				HttpStatusCode.GatewayTimeout,
				HttpStatusCode.ServiceUnavailable };
			RequestRetryStatusCodesWaitTime = TimeSpan.FromSeconds (5);
		}
		
		public HttpSession Session {
			get; set;
		}
		
		public bool HttpDebugVerbose {
			get; set;
		}
		
		public TimeSpan DefaultResponseTimeout {
			get; set;
		}
		
		public int DefaultMaxRequestRetryCount {
			get; set;
		}

		public string UserAgent {
			get; set;
		}
		
		public string AcceptLanguage {
			get; set;
		}

		public TimeSpan RequestRetryStatusCodesWaitTime {
			get; set;
		}

		public HttpStatusCode [] RequestRetryStatusCodes {
			get; set;
		}
		
		public delegate void HttpClientStaticEventHandler (HttpClient client, HttpRequestState requestState);
		/// <summary>
		/// These events are static, so subscribers hear about requests from every HttpClient
		/// instance. The performing event fires only on the first attempt of a request, and the
		/// finished event fires once when the request finishes.
		/// </summary>
		public static event HttpClientStaticEventHandler OnClientPerformingRequest;
		public static event HttpClientStaticEventHandler OnClientFinishedRequest;
		
		/// <summary>
		/// Subclasses override this to choose how response bytes are buffered; the base class
		/// returns a memory-backed state.
		/// </summary>
		protected virtual HttpRequestState AllocateRequestState ()
		{
			return new MemoryHttpRequestState ();
		}
		
		/// <summary>
		/// The file is optional; when it is given, CreateHttpRequest builds a multipart body from
		/// postUrlEncodedData, so that argument must then be non-null.
		/// </summary>
		protected virtual HttpRequestState CreateRequestState (Uri uri, string method, QueryParameters postUrlEncodedData, 
		                                                       RequestStateHandler completeCallback, RequestStateHandler readCallback, 
		                                                       ResponsePriority priority, FileData file = null)
		{
			HttpRequestState requestState = AllocateRequestState ();
			requestState.RequestUri = uri;
			requestState.RequestMethod = method;
			requestState.RequestContentUrlEncoded = postUrlEncodedData;
			requestState.CompleteCallback = completeCallback;
			requestState.ReadCallback = readCallback;
			requestState.ResponseTimeout = DefaultResponseTimeout;
			requestState.RequestMaxRetryCount = DefaultMaxRequestRetryCount;
			requestState.ResponsePriority = priority;
			requestState.FileData 		= file;

			return requestState;
		}
		
		protected virtual IHttpWebRequest CreateHttpRequest (HttpRequestState requestState)
		{            
			IHttpWebRequest request = null;

			// The managed request class is used when a session with cookies is set or when the
			// host contains one particular substring. HttpSession always creates its container and
			// its setter is private, so any non-null Session leads here.
			if ( (Session != null && Session.Cookies != null) || requestState.RequestUri.Host.Contains("partner.streaming.example")) {
				// We want special handling, so use our own class.
			 	request = ManagedHttpWebRequest.Create (requestState.RequestUri);
			} else {
				request = AndroidHttpWebRequest.Create (requestState.RequestUri) as IHttpWebRequest;
			}
			request.KeepAlive = false;
			request.ResponsePriority = requestState.ResponsePriority;
			// The header is paired with AutomaticDecompression so that the read path receives
			// bodies that are already decompressed.
			request.Headers.Add (  HttpRequestHeader.AcceptEncoding, "gzip,deflate");
			request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			request.Method = requestState.RequestMethod;
			request.AllowAutoRedirect = true;
			
			if (!String.IsNullOrEmpty (UserAgent)) {
				request.UserAgent = UserAgent;
			}
			
			if (!String.IsNullOrEmpty (AcceptLanguage)) {
				request.Headers["Accept-Language"] = AcceptLanguage;
			}
			
			// Sharing the session's container lets cookies set by one response be sent on later
			// requests from this client.
			if (Session != null) {
				request.CookieContainer = Session.Cookies;
			}
			
			// Generate POST content
			if (requestState.FileData != null) {
				// This boundary string is both the separator inside the body and the value
				// declared in the Content-Type header, so the two must stay identical.
				string boundary = "----MobileFormBoundary----";
				requestState.RequestContent = requestState.RequestContentUrlEncoded.BuildMultiPartQueryString (boundary, requestState.FileData);
				requestState.RequestContentType 	= "multipart/form-data; boundary="+boundary;
			} else if (requestState.RequestContentUrlEncoded != null && requestState.RequestContentUrlEncoded.Count > 0) {
				requestState.RequestContent = Encoding.UTF8.GetBytes (requestState.RequestContentUrlEncoded.BuildQueryString ());
				requestState.RequestContentType 	= "application/x-www-form-urlencoded";
			}

			// ContentLength is set only when a body exists; without a body it is left at the
			// request's default.
			if (requestState.RequestContent != null) {
				request.ContentLength = requestState.RequestContent.Length;
			}
			
			request.ContentType = requestState.RequestContentType;
			
			return request;
		}
		
		/// <summary>
		/// This hook runs on every attempt, including retries, and runs before the per-attempt
		/// fields are reset.
		/// </summary>
		protected virtual void OnBeforePerformHttp (HttpRequestState requestState)
		{
		}
		
		protected virtual void OnBeforePerformHttpWithRequest (HttpRequestState requestState)
		{
			// Retries call PerformHttp again with a count above zero, so the static event reports
			// each logical request only once.
			if (requestState.RequestRetryCount == 0) {
				var handler = OnClientPerformingRequest;
				if (handler != null) { handler (this, requestState); }
			}
		}
		
		public void PerformHttp (Uri uri, RequestStateHandler completeCallback, RequestStateHandler readCallback = null, 
		                         ResponsePriority priority = ResponsePriority.Normal) {
			PerformHttp (uri, "GET", completeCallback, readCallback, priority);
		}
		
		public void PerformHttp (Uri uri, string method, RequestStateHandler completeCallback, RequestStateHandler readCallback = null,
		                         ResponsePriority priority = ResponsePriority.Normal) {
			PerformHttp (CreateRequestState (uri, method, null, completeCallback, readCallback, priority));
		}
		
		public void PerformHttp (Uri uri, QueryParameters postUrlEncodedData, 
		                         RequestStateHandler completeCallback, RequestStateHandler readCallback = null,
		                         ResponsePriority priority = ResponsePriority.Normal, FileData file = null) {
			PerformHttp (uri, "POST", postUrlEncodedData, completeCallback, readCallback, priority,file);
		}
		
		public void PerformHttp (Uri uri, string method, 
		                         QueryParameters postUrlEncodedData, 
		                         RequestStateHandler completeCallback, 
		                         RequestStateHandler readCallback = null,
		                         ResponsePriority priority = ResponsePriority.Normal,
								 FileData file = null)
		{
			PerformHttp (CreateRequestState (uri, method, postUrlEncodedData, completeCallback, readCallback, priority,file));
		}
		
		/// <summary>
		/// This is also the retry entry point. The per-attempt result fields are cleared and a new
		/// request object is built for each attempt, while the retry count, the callbacks and the
		/// accumulated settings on the state are kept.
		/// </summary>
		public virtual void PerformHttp (HttpRequestState requestState)
		{
			OnBeforePerformHttp (requestState);

			requestState.ResponseTimedOut = false;
			requestState.ResponseException = null;
			requestState.ResponseExceptionStatus = WebExceptionStatus.Success;
			requestState.Request = CreateHttpRequest (requestState);
			requestState.RequestTime = DateTime.Now;
			
			OnBeforePerformHttpWithRequest (requestState);
			
			if (HttpDebugVerbose) {
				DebugDumpRequest (requestState);
			} else {
				Log.Info (TAG, "{0} {1}", requestState.RequestMethod, requestState.RequestUri);
			}

			// When there is a body, it is written first and the response is requested only
			// afterwards. The response timeout is therefore armed only once the body has been
			// fully written.
			if (requestState.RequestContent != null) {
				requestState.Request.BeginGetRequestStream (result => {
					try {
						using (Stream stream = requestState.Request.EndGetRequestStream (result)) {
							stream.Write (requestState.RequestContent, 0, requestState.RequestContent.Length);
						}
						BeginWaitingForResponse (requestState.Request.BeginGetResponse (HttpResponseCallback, requestState), requestState);
					} catch (Exception e) {
						Log.Error (TAG, e, "Exception getting request stream");
						requestState.ResponseException = e;
						requestState.Response = null;
						requestState.ResponseTimedOut = false;
						HandleFailure (requestState);
					}
				}, requestState);
			} else {
				BeginWaitingForResponse (requestState.Request.BeginGetResponse (HttpResponseCallback, requestState), requestState);
			}
		}
		
		/// <summary>
		/// The deadline left over from an earlier attempt is cancelled before a new one is
		/// scheduled. The lock keeps this step from interleaving with HttpResponseTimeout or
		/// ResetResponseTimeout on the same state.
		/// </summary>
		private void BeginWaitingForResponse (IAsyncResult asyncResult, HttpRequestState requestState)
		{
			lock (requestState) {
				if (requestState.ResponseTimeoutFuture != null) {
					requestState.ResponseTimeoutFuture.Cancel ();
				}
				
				requestState.ResponseTimeoutFuture = Future.ScheduleOnce (requestState.ResponseTimeout, () => {
					HttpResponseTimeout (requestState);
				});
			}
		}
		
		/// <summary>
		/// Retry checks run in this order: timeout, then a listed status code, then any other
		/// exception. These are else-if branches, so a response whose status is not listed is not
		/// retried, even when ResponseException is also set. After the last attempt, the outcome is
		/// recorded, and a short text or JSON error body may be read before finishing.
		/// </summary>
		private void HandleFailure (HttpRequestState state)
		{
			try {
				state.RequestRetryCount++;
				if (state.RequestRetryCount < state.RequestMaxRetryCount) {
					if (state.ResponseTimedOut) {
						Log.Info (TAG, "[{0}] Response timeout {1} of {2} for URI: {3}", 
						          state.Id, state.RequestRetryCount, state.RequestMaxRetryCount, state.RequestUri);
						PerformHttp (state);
						return;
					} else if (state.Response != null && RequestRetryStatusCodes != null) {
						foreach (HttpStatusCode statusCode in RequestRetryStatusCodes) {
							if (statusCode != state.Response.StatusCode) {
								continue;
							}
						
							Log.Info (TAG, "[{0}] Failure while handling response: {1} {2} for URI: {3}; attempt {4} of {5} (retrying in {6}s)", 
							          state.Id, (int)state.Response.StatusCode, state.Response.StatusDescription, 
							          state.Request.RequestUri, state.RequestRetryCount, state.RequestMaxRetryCount,
							          RequestRetryStatusCodesWaitTime.TotalSeconds);
						
							state.Response.Close ();
							state.Response = null;
							// This sleep blocks the thread that delivered the callback for the
							// whole wait time before the retry begins.
							Thread.Sleep (RequestRetryStatusCodesWaitTime);
							PerformHttp (state);
							return;
						}
					} else if (state.ResponseException != null) {
						Log.Info (TAG, "[{0}] Error during request {1} of {2} for URI: {3}", 
						          state.Id, state.RequestRetryCount, state.RequestMaxRetryCount, state.RequestUri);
					
						PerformHttp (state);
						return;
					}
				}
				
				// This point is reached when retries are used up or the failure does not qualify
				// for a retry; the status and URI are recorded so callers can inspect them.
				if (state.Response != null) {
					state.ResponseStatusCode 	= state.Response.StatusCode;
					state.ResponseUri 			= state.Response.ResponseUri;
					
					Log.Info (TAG, "[{0}] Failure in web response: {1} {2} for URI: {3}", 
					          state.Id, (int)state.ResponseStatusCode, state.Response.StatusDescription, state.Request.RequestUri);
					
					bool readResponseContent = false;
					// Only an exact match on the type is read. An unknown length of -1, or a type
					// with extra parameters such as a charset, falls through to the log line.
					if (state.Response.ContentLength > 0) {
						switch (state.Response.ContentType) {
						case "text/plain":
						case "application/json":
							readResponseContent = true;
							break;
						}
					}
					
					if (readResponseContent) {
						// Returning here hands completion to the normal read path, which finishes
						// through HttpResponseReadStreamComplete. That avoids calling
						// OnAfterPerformHttp twice.
						HttpResponseReadStreamBegin (state);
						return;
					} else {
						Log.Info (TAG, "[{0}]   Content-Length: {1}, Content-Type: {2} (not displayed)", 
						          state.Id, state.Response.ContentLength, state.Response.ContentType);
					}
				} else {
					Log.Info (TAG, "[{0}] Failure in web response: {1} for URI: {2}", 
					          state.Id, state.ResponseException, state.Request.RequestUri);
				}
			
			} catch (Exception exception) {
				Log.Error (TAG, exception, "Exception in HandleFailure");
			}
			
			try {
				if (state.Response != null) {
					state.Response.Close ();
				}

				state.ResponseTimedOut = false;
				// Clearing the timeout marks the state complete, so a timer that is already
				// running returns without aborting anything.
				ClearResponseTimeout (state);
			} catch (Exception e) {
				Log.Error (TAG, e, "Exception closing response in HandleFailure");
			}
			
			OnAfterPerformHttp (state);
		}
		
		/// <summary>
		/// Runs on the timer. Abort makes the pending EndGetResponse throw, and with
		/// ResponseTimedOut set, HandleFailure retries. An abort during body reading instead ends
		/// in HttpResponseReadStreamComplete, which does not retry. If no request exists yet, the
		/// check is rescheduled for another full timeout.
		/// </summary>
		private void HttpResponseTimeout (HttpRequestState requestState)
		{
			if (requestState == null) {
				return;
			}
			
			lock (requestState) {
				if (requestState.ResponseTimeoutFuture != null) {
					requestState.ResponseTimeoutFuture.Cancel ();
					requestState.ResponseTimeoutFuture = null;
				}
				
				if (requestState.ResponseComplete) {
					return;
				}

				if (requestState.Request != null) {
					try {
						requestState.ResponseTimedOut = true;
						requestState.Request.Abort ();
					} catch (Exception e) {
						Log.Error (TAG, e, "Unable to abort request");
					}
				} else {
					requestState.ResponseTimeoutFuture = Future.ScheduleOnce (requestState.ResponseTimeout, () => {
						HttpResponseTimeout (requestState);
					});
				}
			}
		}
		
		/* These a/r unsafe, since the callback might have already completed and cleared the timeout (might be fired twice,once skipped) */
		private void ResetResponseTimeout (HttpRequestState requestState)
		{
			lock (requestState) {
				if (requestState == null || requestState.Request == null || requestState.ResponseTimeoutFuture == null) {
					Log.Warning (TAG, "ResetResponseTimeout called at an unexpected time - requestState == null: {0}; Request == null: {1}; TimeoutFuture == null: {2}", 
					             requestState == null, requestState.Request == null, requestState.ResponseTimeoutFuture == null);
					return;
				}
				
				try {
					if (requestState.ResponseTimeoutFuture != null) {
						requestState.ResponseTimeoutFuture.Cancel ();
					}
					
					requestState.ResponseTimeoutFuture = Future.ScheduleOnce (requestState.ResponseTimeout, () => {
						HttpResponseTimeout (requestState);
					});
				} catch (Exception e) {
					Log.Error (TAG, e, "Failed to reset timeout timer");
				}
			}
		}
		
		/// <summary>
		/// ResponseComplete is set only when a future is still pending; if the timeout was already
		/// cleared, the method logs a warning and leaves the flag unchanged.
		/// </summary>
		private void ClearResponseTimeout (HttpRequestState requestState)
		{
			lock (requestState) {
				if (requestState == null || requestState.ResponseTimeoutFuture == null) {
					Log.Warning (TAG, "ClearResponseTimeout called at an unexpected time");
					return;
				}
				
				requestState.ResponseComplete = true;
				
				if (requestState.ResponseTimeoutFuture != null) {
					requestState.ResponseTimeoutFuture.Cancel ();
					requestState.ResponseTimeoutFuture = null;
				}
				
			}
		}
		
		/// <summary>
		/// ContentLength is narrowed to int and is -1 when unknown. The state subclass decides the
		/// buffer, offset and read size, so the order must be: reset the lengths, allocate, then
		/// start the first read.
		/// </summary>
		private void HttpResponseReadStreamBegin (HttpRequestState state)
		{
			state.ResponseStream = state.Response.GetResponseStream ();
			state.ResponseExpectedLength = (int)state.Response.ContentLength;
			state.ResponseCurrentLength = 0;
			state.AllocateResponseBuffer ();
			state.ResponseStream.BeginRead (state.ResponseBuffer, state.NextResponseReadOffset, state.NextResponseReadSize,
			                                new AsyncCallback (HttpResponseStreamReadCallback), state);
		}
		
		/// <summary>
		/// Headers arriving count as progress and restart the deadline. An HttpWebException may
		/// carry an error response and goes to retry handling, reported as Timeout if the timer
		/// caused the abort. Any other exception finishes the request without a retry.
		/// </summary>
		private void HttpResponseCallback (IAsyncResult result)
		{
			HttpRequestState state = (HttpRequestState)result.AsyncState;
			try {
				ResetResponseTimeout (state);
				
				state.Response = (IHttpWebResponse)state.Request.EndGetResponse (result);
				HttpResponseReadStreamBegin (state);
				return;
			} catch (HttpWebException we) {
				state.Response = we.Response;
				state.ResponseException = we;
				state.ResponseExceptionStatus = state.ResponseTimedOut ? WebExceptionStatus.Timeout : we.Status;
				HandleFailure (state);
				return;
			} catch (Exception e) {
				state.ResponseException = e;
			}
			
			try {
				if (state.Response != null) {
					state.Response.Close ();
				}

				state.ResponseTimedOut = false;
				ClearResponseTimeout (state);
			} catch (Exception e) {
				state.ResponseException = e;
			}
			
			OnAfterPerformHttp (state);
			
		}
		
		/// <summary>
		/// A read of 0 bytes means end of stream and falls through to completion. Each positive
		/// read restarts the deadline, adds to the length, hands the bytes to the state, notifies
		/// ReadCallback and then starts the next read. Exceptions, including ones thrown by
		/// ReadCallback, finish the request without a retry.
		/// </summary>
		private void HttpResponseStreamReadCallback (IAsyncResult result)
		{
			if (result == null) {
			    return;
			}
			
			HttpRequestState state = (HttpRequestState)result.AsyncState;
			try {
				int bytesRead = state.ResponseStream.EndRead (result);
				if (bytesRead > 0) {
					ResetResponseTimeout (state);
					
					state.ResponseCurrentLength += bytesRead;
					state.FlushResponseBuffer (bytesRead);
					
					DispatchResponseReadCallback (state);
					
					state.ResponseStream.BeginRead (state.ResponseBuffer, state.NextResponseReadOffset, state.NextResponseReadSize,
					                                new AsyncCallback (HttpResponseStreamReadCallback), state);
					return;
				}
			} catch (NullReferenceException nre) {
				Log.Error (TAG, nre, "Null Reference calling EndRead() presumably in callback!");
				state.ResponseException = nre;
			} catch (ObjectDisposedException ode) {
				Log.Error (TAG, ode, "Object Disposed calling EndRead(): {0}", ode.ObjectName);
				state.ResponseException = ode;
			} catch (Exception e) {
				Log.Error (TAG, e, "Exception calling EndRead()");
				state.ResponseException = e;
			}
			
			HttpResponseReadStreamComplete (state);
		}
		
		/// <summary>
		/// The stream and response are closed before FinalizeResponseBuffer so the final data is
		/// read only after all reads have stopped. OnAfterPerformHttp sits in finally so the
		/// completion callback still runs when cleanup throws.
		/// </summary>
		private void HttpResponseReadStreamComplete (HttpRequestState state)
		{
			try {
				if (state != null) {
					if (state.ResponseStream != null) {
						state.ResponseStream.Close ();
					}
					
					if (state.Response != null) {
						state.Response.Close ();
					}
					
					state.FinalizeResponseBuffer ();
				}
			} catch (Exception e) {
				Log.Error (TAG, e, "HttpResponseReadStreamComplete error closing streams");
				state.ResponseException = e;
			}
			
			try {
				if (state != null && state.Response != null) {
					state.ResponseUri = state.Response.ResponseUri;
					state.ResponseStatusCode = state.Response.StatusCode;
				}
				
				if (state != null) {
					ClearResponseTimeout (state);
				}
			} catch (ObjectDisposedException ode) {
				Log.Error (TAG, ode, "Object Disposed in HttpResponseReadStreamComplete(): {0}", ode.ObjectName);
			} catch (Exception e) {
				Log.Error (TAG, e, "HttpResponseReadStreamComplete error finishing request");
				state.ResponseException = e;
			} finally {
				OnAfterPerformHttp (state);
			}
		}
		
		/// <summary>
		/// The request's own completion callback runs before subscribers of the static finished
		/// event are notified.
		/// </summary>
		protected virtual void OnAfterPerformHttp (HttpRequestState requestState)
		{
			DispatchRequestCompleteCallback (requestState);
			
			var handler = OnClientFinishedRequest;
			if (handler != null) { handler (this, requestState); }
		}
		
		/// <summary>
		/// The callback is cleared only after it returns normally, so a later dispatch for the same
		/// state does not call it twice. If the callback throws, it stays set.
		/// </summary>
		protected virtual void DispatchRequestCompleteCallback (HttpRequestState requestState)
		{
			try {
				if (requestState != null && requestState.CompleteCallback != null) {
					requestState.CompleteCallback (requestState);
					requestState.CompleteCallback = null;
				}
			} catch (Exception e) {
				Log.Error (TAG, e, "Failed to call CompleteCallback for request {0}:\n{1}", requestState.RequestUri, 
				           requestState.ResponseData);
			}
		}
		
		/// <summary>
		/// This may be called many times per request, once per chunk, on the thread that completed
		/// the read, before the next read is started.
		/// </summary>
		protected virtual void DispatchResponseReadCallback (HttpRequestState requestState)
		{
			if (requestState != null && requestState.ReadCallback != null) {
				requestState.ReadCallback (requestState);
			}
		}
		
		/// <summary>
		/// Builds a header list and, for form or multipart bodies, a curl-style command line. Any
		/// key beginning with "password" has its value masked; for example,
		/// "user=a&amp;password=secret" becomes "user=a&amp;password=******". Other body types are
		/// turned into a hex listing instead. Requests without a body return right after the
		/// headers are collected.
		/// </summary>
		private void DebugDumpRequest (HttpRequestState requestState)
		{
			StringBuilder output = new StringBuilder ();

			WebHeaderCollection headers = requestState.Request.Headers;
			
			foreach (string key in headers) {
				output.Append (key);
				output.Append (": ");
				output.Append (headers[key]);
				output.Append (", ");
			}

			// Removes the ", " separator left after the last header.
			output.Length -= 2;

			if (requestState.RequestContent == null) {
				return;
			} else if (requestState.RequestContentType == "application/x-www-form-urlencoded" || requestState.RequestContentType.Contains("multipart/form-data")) {
				string query = UTF8Encoding.UTF8.GetString (requestState.RequestContent);

				// No logging of passwords!
				query = Regex.Replace(query, @"(?<key>password\w*)=\w+", "${key}=******");

				StringBuilder curl = new StringBuilder ("curl -v ");
				curl.AppendFormat ("-d '{0}' ", query);
				
				
				foreach (string key in headers) {
					// Content-Type is omitted from the -H list; the other request headers are
					// copied as they are.
					if (key == "Content-Type") {
						continue;
					}
					curl.AppendFormat ("-H '{0}: {1}' ", key, headers[key]);
				}


				curl.AppendFormat ("'{0}'",  requestState.RequestUri.AbsoluteUri);
			} else {
				output.Clear ();
				output.AppendFormat ("[{0}]   Data: Hex dumping content type '{1}': ", requestState.Id, requestState.RequestContentType);
				foreach (var b in requestState.RequestContent) {
					output.AppendFormat ("{0:x} ", b);
				}
				
				if (output.Length > 1) {
					output.Length -= 1;
				}
				
			}
		}
	}
}
