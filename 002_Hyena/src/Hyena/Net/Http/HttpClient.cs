/*
 * Sends one hand-built request over a raw TcpClient and wraps the stream in SslStream for https.
 * The start of the reply goes to HttpResponseParser until it has the status and headers; after
 * that, raw chunks go straight to ResponseBodyRead. Close and the reading thread share the closed
 * flag and tcp_client, so Close can stop the loop or break a blocked read from another thread.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Hyena.Net.Http
{
	/// <summary>
	/// A socket-level HTTP/1.0 client for streaming: Perform connects, sends Request and streams
	/// the response body to Callbacks on a thread of its own; Close ends the transfer. Redirects are
	/// not followed.
	/// </summary>
	public class HttpClient
	{
		const string TAG = "HttpClient";

		TcpClient tcp_client;
		volatile bool closed;

		public object UserToken { get; set; }
		public HttpRequest Request { get; set; }
		public HttpClientCallbacks Callbacks { get; set; }
		public HttpResponse Response { get; private set; }
		public Exception LastError { get; private set; }

		public void Perform ()
		{
			if (Request == null) {
				throw new InvalidOperationException ("No request to perform");
			}
			var thread = new Thread (Run) { IsBackground = true, Name = TAG };
			thread.Start ();
		}

		public void Close ()
		{
			closed = true;
			var client = tcp_client;
			if (client != null) {
				client.Close ();
			}
		}

		void Run ()
		{
			var callbacks = Callbacks ?? new HttpClientCallbacks ();
			try {
				var uri = Request.Uri;
				tcp_client = new TcpClient ();
				// If Close ran before tcp_client was set, it had nothing to close, so the flag is
				// checked here before connecting.
				if (closed) {
					return;
				}
				tcp_client.Connect (uri.Host, uri.Port);
				Stream stream = tcp_client.GetStream ();
				if (uri.Scheme == Uri.UriSchemeHttps) {
					var ssl = new SslStream (stream);
					ssl.AuthenticateAsClient (uri.Host);
					stream = ssl;
				}
				Invoke (callbacks.Connected);

				var request = new StringBuilder ();
				request.AppendFormat ("{0} {1} HTTP/1.0\r\n", Request.Method, uri.PathAndQuery);
				request.AppendFormat ("Host: {0}\r\n", uri.IsDefaultPort ? uri.Host : uri.Authority);
				foreach (string key in Request.Headers) {
					request.AppendFormat ("{0}: {1}\r\n", key, Request.Headers[key]);
				}
				request.Append ("\r\n");
				var request_bytes = Encoding.ASCII.GetBytes (request.ToString ());
				stream.Write (request_bytes, 0, request_bytes.Length);
				Invoke (callbacks.RequestSent);

				var parser = new HttpResponseParser ();
				var buffer = new byte [64 * 1024];
				int read;
				while (!closed && (read = stream.Read (buffer, 0, buffer.Length)) > 0) {
					int offset = 0;
					if (!parser.IsFinished) {
						// The value Write returns is taken as the offset where body bytes start in
						// this buffer. For example, 1000 bytes read with 300 bytes of headers
						// gives ResponseBodyRead offset 300 and count 700.
						offset = parser.Write (buffer, 0, read);
						if (!parser.IsFinished) {
							continue;
						}
						Response = parser.Response;
						Invoke (callbacks.ResponseReceived);
					}
					if (offset < read && callbacks.ResponseBodyRead != null) {
						callbacks.ResponseBodyRead (this, buffer, offset, read - offset);
					}
				}
			} catch (Exception e) {
				// Once Close has run, the failure is treated as coming from the closed socket and
				// is neither stored in LastError nor logged.
				if (!closed) {
					LastError = e;
					Log.Warning (TAG, e, "Request for {0} failed", Request.Uri);
				}
			} finally {
				if (tcp_client != null) {
					tcp_client.Close ();
				}
				Invoke (callbacks.Disconnected);
			}
		}

		void Invoke (Action<HttpClient> callback)
		{
			if (callback != null) {
				callback (this);
			}
		}
	}
}
