/*
 * Runs a short-lived HTTP server on the loopback interface to receive the browser redirect at the
 * end of an OAuth 1.0a authorization. Bind picks a random high port and a random path token and
 * returns the callback URL. It must run before WaitForAuthentication and Stop, which both use
 * listener. WaitForAuthentication starts a background accept loop and a watchdog thread that calls
 * Stop after Timeout. Each accepted socket is read, answered and closed through chained
 * asynchronous Begin/End callbacks. A request to the token path that carries oauth_verifier and
 * oauth_token invokes the callback and redirects to /success, and a visit to /success stops the
 * listener.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;

namespace Hyena.Net.OAuth
{
	public class OAuthCallbackListener
	{
		const string TAG = "OAuthCallbackListener";

		TcpListener listener;
		TimeSpan timeout = TimeSpan.FromSeconds (30);
		string token;
		Uri base_uri;
		/// <summary>
		/// Set once a verifier arrives; it opens the /success path and stops the watchdog from
		/// reporting failure.
		/// </summary>
		bool oauth_authentication_success;
		Action<bool, QueryParameters> callback;
		Thread listen_thread;
		/// <summary>
		/// The accept loop blocks on this until a connection is accepted or Stop releases it.
		/// </summary>
		ManualResetEvent wait_handle = new ManualResetEvent (false);

		/// <summary>
		/// stopping ends the accept loop, while stopped makes later Bind and WaitForAuthentication
		/// calls throw; Stop sets both together.
		/// </summary>
		bool stopping;
		bool stopped;
		object mutex = new object ();
	
		public OAuthCallbackListener ()
		{
		}
		
		public TimeSpan Timeout { 
			get { return timeout; }
			set { timeout = value; }
		}

		private void CheckStopped() {
			if (stopped)
				throw new ObjectDisposedException (TAG);
		}

		public void Stop ()
		{
			lock (mutex) {
				// Makes Stop safe to call more than once, as the watchdog, the /success handler
				// and callers may all call it.
				if (stopped) {
					return;
				}
				stopped = true;
				stopping = true;
				wait_handle.Set ();
				// Stopping the listener makes a pending EndAcceptSocket throw
				// ObjectDisposedException, which the accept callback treats as shutdown.
				listener.Stop ();
			}
		}
		
		public string Bind ()
		{
			lock (mutex) {
				CheckStopped();
				if (listener != null) {
					throw new InvalidOperationException ("listener already bound");
				}
				
				var rng = new Random ();
				// The path token comes from a cryptographic generator, while the port uses an
				// ordinary Random.
				token = NextPathToken (24);
				Exception bind_error = null;
				
				// Up to 100 random ports are tried; if all fail, the last exception is rethrown.
				for (int i = 0; i < 100; i++) {
					try {
						// Random.Next excludes its upper bound, so ports range from 49152 to
						// 65534.
						var port = rng.Next (49152, 65535);
						var builder = new UriBuilder ("http", "localhost", port, token);
						var uri = builder.Uri;
						// Only the scheme, host and port are kept, so incoming request paths can
						// be resolved against it.
						base_uri = new Uri (uri.GetComponents (UriComponents.SchemeAndServer, UriFormat.SafeUnescaped));
						
						listener = new TcpListener (IPAddress.Loopback, port);
						listener.Start ();
						
						return uri.AbsoluteUri;
					} catch (Exception e) {
						// evidently it is already in use, try another
						bind_error = e;
					}
				}
				
				throw bind_error;
			}
		}
		
		private static string NextPathToken (int length)
		{
			const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_";
			var bytes = new byte[length];
			using (var crypto = new RNGCryptoServiceProvider ()) {
				crypto.GetBytes (bytes);
			}
			var sb = new StringBuilder (length);
			for (int i = 0; i < length; i++) {
				// The alphabet has 64 characters and 256 is a multiple of 64, so each character is
				// equally likely; a byte of 200 gives index 8.
				sb.Append (chars[bytes[i] % chars.Length]);
			}
			return sb.ToString ();
		}
		
		public void WaitForAuthentication (Action<bool, QueryParameters> callback)
		{
			lock (mutex) {
				CheckStopped();
				if (listen_thread != null) {
					throw new InvalidOperationException ("Already waiting");
				} else if (callback == null) {
					throw new ArgumentNullException ("callback");
				}
				
				this.callback = callback;
				
				listen_thread = new Thread (ListenThread);
				listen_thread.Name = "OAuth Listener";
				listen_thread.IsBackground = true;
				listen_thread.Start ();
				
				// The watchdog always calls Stop after Timeout, even after success, and reports
				// failure only if no verifier arrived.
				var t = new Thread (() => { Thread.Sleep(Timeout); Stop(); if (!oauth_authentication_success) callback (false, null); });
				t.Name = "Auth Timeout Watcher";
				t.IsBackground = true;
				t.Start ();
			}
		}
		
		string OnProcessReceivedData (string received)
		{
			int line_end = received.IndexOf ("\r\n");
			if (line_end < 0) {
				return OnRespondFailed ("Invalid HTTP request.");
			}
			
			var type_arr = received.Substring (0, line_end).Split (' ');
			// The request line must have exactly three space-separated parts, a GET method and a
			// path starting with '/', as in "GET /token?oauth_token=x HTTP/1.1".
			if (type_arr == null || type_arr.Length != 3 || type_arr[0] != "GET" || type_arr[1][0] != '/') {
				return OnRespondFailed ("Invalid HTTP request.");
			}
			
			var requested_uri = new Uri (base_uri, type_arr[1]);
			// LocalPath excludes the query string, so only the path must match the token.
			if (requested_uri.LocalPath == "/" + token) {
				var query = QueryParameters.FromUri (requested_uri);
				bool have_verifier = query.ContainsKey ("oauth_verifier") && query.ContainsKey ("oauth_token");
				// Runs on a socket callback thread, and is called for both outcomes.
				callback (have_verifier, query);
			
				if (have_verifier) {
					oauth_authentication_success = true;
					return "HTTP/1.0 301 Moved Permanently\r\nLocation: " + new Uri (base_uri, "/success").AbsoluteUri + "\r\n";
				} else {
					return OnRespondFailed ("Missing <code>oauth_verifier</code> or <code>oauth_token</code> parameters in query string.");
				}
			} else if (oauth_authentication_success && requested_uri.LocalPath == "/success") {
				// The success page is served only after a verifier has been accepted, and viewing
				// it shuts the listener down.
				Stop ();
				return OnRespondSuccess ();
			} else {
				return OnRespondFailed ("Invalid path: " + requested_uri.LocalPath);
			}
		}
		
		protected string BuildHttpResponse (int statusCode, string contentType, string content)
		{
			var sb = new StringBuilder ();
			// The status line carries only the numeric code, with no reason phrase.
			sb.AppendFormat ("HTTP/1.1 {0}\r\n", statusCode);
			sb.Append ("Connection: close\r\n");
			sb.AppendFormat ("Content-Type: {0}\r\n", contentType);
			sb.AppendFormat ("Content-Length: {0}\r\n", content.Length);
			sb.Append ("\r\n");
			sb.Append (content);
			return sb.ToString ();
		}
		
		#region Default HTTP Responses
		
		protected virtual string OnRespondSuccess ()
		{
			return BuildHttpResponse (200, "text/html", @"
                <!DOCTYPE html>
                <html>
                <head>
                <title>Authentication Success</title>
                </head>
                <body>
                <h1>Authentication Success</h1>
                <p>You may now return to the application.</p>
                </body>
                </html>");
		}
		
		protected virtual string OnRespondFailed (string error)
		{
			return BuildHttpResponse (400, "text/html", @"
                <!DOCTYPE html>
                <html>
                <head>
                <title>Authentication Failure</title>
                </head>
                <body>
                <h1>Authentication Failure</h1>
                <p>" + error + @"</p>
                </body>
                </html>");
		}
		#endregion
		
		class ReceiveState
		{
			public Socket Socket;
			public byte[] Buffer = new byte[65535];
			public StringBuilder Data = new StringBuilder ();
		}
		
		class SendState
		{
			public Socket Socket;
			public byte[] Buffer;
			public int BytesSent;
		}

		void ListenThread ()
		{

			while (true) {
				// Only one accept is outstanding at a time, and the next begins only after the
				// current one is accepted or Stop is called.
				wait_handle.Reset ();
				lock (mutex) {
					if (stopping)
						break;
				}
				listener.BeginAcceptSocket (result => {
					lock (mutex) {
						// A connection that completes during shutdown is left unanswered, and the
						// loop is not released.
						if (stopping) {
							return;
						}
					}
					wait_handle.Set ();
					Socket socket;
					try {
						socket = listener.EndAcceptSocket (result);
					} catch (ObjectDisposedException) {
						// We are shutting down
						return;
					}
					var state = new ReceiveState () { Socket = socket };
					OnSocketReceive (state);
				}, null);

				wait_handle.WaitOne ();
			}
		}

		void OnSocketReceive (ReceiveState state)
		{
			state.Socket.BeginReceive (state.Buffer, 0, state.Buffer.Length, SocketFlags.None,
			result => {
				int bytes;
				try {
					bytes = state.Socket.EndReceive (result);
				} catch (SocketException) {
					state.Socket.Close ();
					return;
				}
				if (bytes > 0) {
					state.Data.Append (Encoding.UTF8.GetString (state.Buffer, 0, bytes));
				}
				// Keeps reading while more bytes are already buffered; otherwise whatever has been
				// collected is treated as the whole request.
				if (state.Socket.Available > 0) {
					OnSocketReceive (state);
				} else {
					OnSocketReceiveFinished (state);
				}
			}, null);
		}
		
		void OnSocketReceiveFinished (ReceiveState state)
		{
			var response = OnProcessReceivedData (state.Data.ToString ());
			// An empty response skips sending and goes straight to disconnecting.
			var buffer = !String.IsNullOrEmpty (response) ? Encoding.UTF8.GetBytes (response) : null;
			if (buffer == null || buffer.Length == 0) {
				OnSocketSendFinished (state.Socket);
			} else {
				var send_state = new SendState () { Socket = state.Socket, Buffer = buffer };
				OnSocketSend (send_state);
			}
		}
		
		void OnSocketSend (SendState state)
		{
			state.Socket.BeginSend (state.Buffer, state.BytesSent, state.Buffer.Length - state.BytesSent, SocketFlags.None,
			result => {
				int bytes = state.Socket.EndSend (result);
				state.BytesSent += bytes;
				// Partial sends resume from BytesSent until the whole buffer is written.
				if (state.BytesSent < state.Buffer.Length) {
					OnSocketSend (state);
				} else {
					OnSocketSendFinished (state.Socket);
				}
			}, null);
		}
		
		void OnSocketSendFinished (Socket socket)
		{
			// Shuts the connection down gracefully, without allowing reuse, before closing the
			// socket.
			socket.BeginDisconnect (false, result => {
				socket.EndDisconnect (result);
				socket.Close ();
			}, null);
		}
	}
}
