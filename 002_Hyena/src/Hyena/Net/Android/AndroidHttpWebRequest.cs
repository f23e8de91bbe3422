/*
 * Runs HTTP requests on Android through a shared OkHttp client, which opens `HttpURLConnection`
 * objects, behind the `IHttpWebRequest` Begin/End pattern. Each request sets up its connection on
 * a shared cached thread pool in `SetupConnection`. That happens either in `BeginGetRequestStream`
 * or, if no connect has succeeded yet, in `BeginGetResponse`. When setup ends, the pending
 * `AndroidGetResponseAsyncResult` is completed through `InvokeAsyncResult`, and the caller
 * collects the result with `EndGetResponse`. `Abort` can run at any point: it disconnects and
 * completes the pending result, so that every later Begin/End call throws a `RequestCanceled`
 * `HttpWebException`.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

using Java.Util.Concurrent;
using Java.Util.Concurrent.Atomic;

using Java.Net;
using Java.Security;
using Javax.Net.Ssl;

using OkHttp;

using Hyena;

namespace Hyena.Net.Android
{
	/// <summary>
	/// Completion token for `BeginGetResponse`; it only tracks completion and the user state and
	/// offers no wait handle.
	/// </summary>
	public class AndroidGetResponseAsyncResult : IAsyncResult {
		public AndroidGetResponseAsyncResult(AsyncCallback callback, object state) {
			this.callback = callback;
			AsyncState = state;
		}
		/// <summary>
		/// Sets `IsCompleted` before running the callback, so the callback and `InvokeAsyncResult`
		/// already see the result as completed.
		/// </summary>
		public void Invoke() {
			IsCompleted = true;
			callback(this);
		}

		AsyncCallback callback;

		public bool IsCompleted { get; private set; }
		public object AsyncState { get; private set; }
		public WaitHandle AsyncWaitHandle { get { throw new NotImplementedException (); } }

		public bool CompletedSynchronously { get { throw new NotImplementedException (); } }
	}

	public class AndroidHttpWebRequest : IHttpWebRequest
	{
		const string TAG = "AndroidHttpWebRequest";

		/// <summary>
		/// One client and one cached thread pool are shared by every request instance and created
		/// once in the static constructor.
		/// </summary>
		static OkHttpClient client;
		static IExecutorService thread_pool;
		
		static AndroidHttpWebRequest ()
		{
			client = new OkHttpClient ();
			// The platform default socket factory is installed first and stays in place if no TLS
			// context can be obtained below.
			client.SetSslSocketFactory(HttpsURLConnection.DefaultSSLSocketFactory);
			SetupSSLContext();
			// A cached pool reuses idle threads and creates new ones when none are free, so
			// concurrent requests are not queued behind each other.
			thread_pool = Executors.NewCachedThreadPool ();

		}
		Uri request_uri;
		/// <summary>
		/// Set exactly once by `Abort`; every Begin/End call and `SetupConnection` check it first.
		/// </summary>
		AtomicBoolean is_aborted = new AtomicBoolean (false);
		/// <summary>
		/// Never reset, so a request instance delivers its response callback at most once, even if
		/// both `Abort` and setup completion try to deliver it.
		/// </summary>
		AtomicBoolean invoked_response = new AtomicBoolean (false);

		HttpURLConnection current_connection;	

		AndroidGetResponseAsyncResult response_result;
		WebHeaderCollection headers;
		Exception request_exception;

		/// <summary>
		/// True only after `Connect` succeeded; tells `BeginGetResponse` whether setup still has to
		/// run.
		/// </summary>
		volatile bool did_connect = false;

		private AndroidHttpWebRequest (Uri uri)
		{
			this.request_uri = uri;
		}

		private static void SetupSSLContext() 
		{
		    try {
		        var ssl_context = Javax.Net.Ssl.SSLContext.GetInstance("TLS");
		        ssl_context.Init(null, null, null);
		        client.SetSslSocketFactory(ssl_context.SocketFactory);
		        
		    } catch(Java.Security.GeneralSecurityException e) {
		        Log.Info(TAG, e, "The system has no TLS");
		    }
		}
		
		public static AndroidHttpWebRequest Create (Uri uri)
		{
			return new AndroidHttpWebRequest (uri);
		}

		/// <summary>
		/// `CompareAndSet` makes the disconnect and the completion run only for the first `Abort`
		/// call. The completed callback's `EndGetResponse` then throws a `RequestCanceled`
		/// exception.
		/// </summary>
		public void Abort ()
		{
			if (this.is_aborted.CompareAndSet (false, true)) {
				try {
					if (current_connection != null) {
						current_connection.Disconnect ();
						current_connection.Dispose();
					}
				} catch (Exception e) {
					Log.Error (TAG, e, "Error during abortion.");
				} finally {
					current_connection = null;
				}

				// Make sure we complete this async result in case it exists
				this.InvokeAsyncResult();
			}
		}

		/// <summary>
		/// Sets the connection up on the pool and then calls the callback with null. The caller
		/// then uses `EndGetRequestStream` to write the body before asking for the response.
		/// </summary>
		public IAsyncResult BeginGetRequestStream (AsyncCallback callback, object state)
		{
			// Just dispatch this to a thread immediately and act as if we are complete
			ThrowIfAborted ();

			FutureTask task = new FutureTask(new Java.Lang.Runnable (() => {
				global::Android.OS.Process.SetThreadPriority(global::Android.OS.ThreadPriority.Background);
				try {
					this.SetupConnection ();
				} finally {
					callback (null);
				}
			}),null);

			thread_pool.Submit (task);

			return null;
		}

		/// <summary>
		/// Returns `Stream.Null` when setup failed or never ran, so writes are silently discarded
		/// instead of failing here.
		/// </summary>
		public Stream EndGetRequestStream (IAsyncResult asyncResult)
		{
			ThrowIfAborted ();

			return this.current_connection == null ? Stream.Null : current_connection.OutputStream;
		}

		public IAsyncResult BeginGetResponse (AsyncCallback callback, object state)
		{
			ThrowIfAborted ();
			
			// Only one response may be requested per instance; a second call throws even after the
			// first has completed.
			if (this.response_result != null) {
				throw new InvalidOperationException("Can't call BeginGetResponse twice");
			}
			
			this.response_result = new AndroidGetResponseAsyncResult(callback, state);
			
			FutureTask task;
			if(!did_connect) {
				// This is the multiple-calls version, we need a connection to be setup
				task = new FutureTask(new Java.Lang.Runnable (() => {
					global::Android.OS.Process.SetThreadPriority(global::Android.OS.ThreadPriority.Background);
					try {
						this.SetupConnection ();
					} finally {
						InvokeAsyncResult();
					}
				}),null);
			} else {
				// The single call was used, so we can just call back
				task = new FutureTask(new Java.Lang.Runnable (() => {
					global::Android.OS.Process.SetThreadPriority(global::Android.OS.ThreadPriority.Background);
					InvokeAsyncResult();
				}),null);
			}
			
			thread_pool.Submit (task);
			return response_result;
		}

		/// <summary>
		/// All three conditions must hold; the atomic flag keeps a race between `Abort` and setup
		/// completion from invoking the callback twice. The field is cleared only after the
		/// callback returns, so `EndGetResponse` must be called from inside that callback; after
		/// that, the identity check in `EndGetResponse` fails.
		/// </summary>
		private void InvokeAsyncResult() {
			if(this.response_result != null && !this.response_result.IsCompleted && invoked_response.CompareAndSet(false,true)) {
						response_result.Invoke();
						this.response_result = null;
			}
		}
		public IHttpWebResponse EndGetResponse (IAsyncResult asyncResult)
		{
			ThrowIfAborted ();

			// Accepts only the result object returned by this instance's own `BeginGetResponse`.
			if(!(asyncResult is AndroidGetResponseAsyncResult) || (AndroidGetResponseAsyncResult)asyncResult != response_result) {
				throw new InvalidOperationException("EndGetResponse called with an IAsyncResult that isn't the current outstanding BeginGetResponse");
			}

			// A failure captured during setup is raised here as a `SendFailure`, with a response
			// wrapper around whatever connection exists.
			if(this.request_exception != null) {
				throw new HttpWebException("Exception thrown during SetupConnection!", this.request_exception, 
				                      WebExceptionStatus.SendFailure, new AndroidHttpWebResponse(current_connection,this));
			}
			
			if(this.current_connection != null) {
				try {
					var response_message = current_connection.ResponseMessage;
					// The status code is mapped to a `WebExceptionStatus`; any non-success status
					// becomes an `HttpWebException` that still carries the response, so callers
					// can read the error body.
					var error_status = HttpStatusCodeExtensions.GetWebExceptionStatus(current_connection.ResponseCode);
					if(error_status != WebExceptionStatus.Success) {
						throw new HttpWebException(response_message, error_status, new AndroidHttpWebResponse(current_connection, this));
					}
				} catch (Exception ex) {
					// If the request was aborted in the meantime, the cancellation exception
					// replaces the original error.
					ThrowIfAborted();
					
					throw ex;
				}
			}
			return new AndroidHttpWebResponse(current_connection, this);    	
		}

		/// <summary>
		/// Never throws for connection errors: they are stored in `request_exception` and raised
		/// later by `EndGetResponse`. Only an earlier abort throws from here.
		/// </summary>
		private void SetupConnection()
		{
			ThrowIfAborted ();

			try {
				
				if(current_connection != null) {
					// Cleanup from multiple calls
					current_connection.Disconnect();
				}

				// Any connection from an earlier setup has already been disconnected and is
				// replaced here.
				current_connection = client.Open (new Java.Net.URL(request_uri.AbsoluteUri));

				// With no method set, the connection keeps its own default method and no output
				// flags are changed.
				if(!string.IsNullOrEmpty(Method)) {
					current_connection.RequestMethod = Method;
					current_connection.DoInput = true;
					if(Method != "GET") {
						current_connection.DoOutput = true;

						// A known positive length uses fixed-length streaming; 0, a negative
						// length or one of `Int32.MaxValue` and up falls back to chunked mode,
						// where 0 asks for the default chunk size. For example, `ContentLength`
						// 1024 gives fixed length 1024, while 0 gives chunked.
						if(ContentLength > 0 && ContentLength < Int32.MaxValue) {
							current_connection.SetFixedLengthStreamingMode((int)ContentLength);
						} else {
							current_connection.SetChunkedStreamingMode(0);
						}
					}
				}

				// Copies every header, including `Content-Type` and `User-Agent`, which the
				// properties below store in `Headers`.
				foreach(var k in Headers.AllKeys) {
					current_connection.AddRequestProperty(k, Headers[k]);
				}

				current_connection.Connect();
				did_connect = true;
			} catch (Exception e) {
				request_exception = e;
			} finally {
				// Just to double check, we want to stop at this point if this is here
				if(is_aborted.Get()) {
					Log.Error (TAG, "Aborted during connection setup!");
				}
			}

		}

		/// <summary>
		/// Includes a response wrapper when a connection exists, so callers can still inspect it
		/// after cancelling.
		/// </summary>
		private void ThrowIfAborted() {
			if(is_aborted.Get()) {
				AndroidHttpWebResponse response = null;
				if(current_connection != null) {
					response = new AndroidHttpWebResponse(current_connection, this);
				}
				throw new HttpWebException("Request Aborted", WebExceptionStatus.RequestCanceled, response);
			}
		}
		
		#region IHttpWebRequest Members
		public Uri RequestUri {
			get {
				return this.request_uri;
			}
		}
		
		public string Method { get; set; }
		public long ContentLength { get; set; }
		
		/// <summary>
		/// Kept in `Headers` rather than a separate field, so `SetupConnection` sends it with the
		/// other headers.
		/// </summary>
		public string ContentType {
			get { 
				return Headers["Content-Type"]; 
			}
			set { 
				Headers.Set("Content-Type",value);;
			}
		}
		
		public string UserAgent {
			get {
				return Headers["User-Agent"];
			}
			set {
				Headers.Set("User-Agent",value);
			}
		}
		
		/// <summary>
		/// Created lazily on first access, so reading `ContentType` or `UserAgent` never sees a
		/// null collection.
		/// </summary>
		public WebHeaderCollection Headers {
			get { return headers ?? (headers = new WebHeaderCollection ()); }
			set { headers = value;}
		}
		
		public CookieContainer CookieContainer { get; set; }
		public IWebProxy Proxy { get; set; }
		public bool AllowAutoRedirect { get; set; }
		public ResponsePriority ResponsePriority { get; set; }
		public bool KeepAlive { get; set; }
		public System.Net.DecompressionMethods AutomaticDecompression { get; set; }
		
		#endregion
		
	}
}
