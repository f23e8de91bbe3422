/*
 * Runs an HTTP listener for tests on a loopback port that the OS picks. One background thread
 * accepts requests and queues each to the thread pool, where its body is read, its path recorded
 * and the handler's answer written back. Dispose stops the listener, which ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Selbevio.Tests
{
	/// <summary>
	/// An HTTP listener on 127.0.0.1 (a free port) for the tests; the handler answers each request
	/// with a status, a content type and a body.
	/// </summary>
	public sealed class TestHttpServer : IDisposable
	{
		/// <summary>
		/// The handler gets the request and its body already read as text.
		/// </summary>
		public delegate (int status, string type, string body) Handler (HttpListenerRequest request, string requestBody);

		readonly HttpListener listener = new HttpListener ();
		readonly Handler handler;
		readonly List<string> paths = new List<string> ();

		public TestHttpServer (Handler handler)
		{
			this.handler = handler;
			// Port 0 makes the OS choose a free port; the probe is stopped so the HttpListener can
			// bind that port.
			var probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();

			BaseUri = new Uri (String.Format ("http://127.0.0.1:{0}/", port));
			// HttpListener prefixes must end in "/", which this AbsoluteUri does.
			listener.Prefixes.Add (BaseUri.AbsoluteUri);
			listener.Start ();
			new Thread (Serve) { IsBackground = true }.Start ();
		}

		public Uri BaseUri { get; private set; }

		public List<string> Paths {
			// A copy taken under the lock lets callers read while handler threads keep adding
			// paths.
			get { lock (paths) { return new List<string> (paths); } }
		}

		void Serve ()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					// GetContext throws once Dispose stops the listener, which ends this thread.
					context = listener.GetContext ();
				} catch (Exception) {
					return;
				}
				// Answering on the thread pool lets a slow handler not delay the next accept.
				ThreadPool.QueueUserWorkItem (_ => Answer (context));
			}
		}

		void Answer (HttpListenerContext context)
		{
			string body = new StreamReader (context.Request.InputStream).ReadToEnd ();
			lock (paths) {
				paths.Add (context.Request.Url.AbsolutePath);
			}
			var (status, type, text) = handler (context.Request, body);
			// A null body is sent as empty.
			var bytes = Encoding.UTF8.GetBytes (text ?? String.Empty);
			try {
				context.Response.StatusCode = status;
				context.Response.ContentType = type;
				// The length is set before writing, so the response is sent with a fixed length.
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write (bytes, 0, bytes.Length);
				context.Response.Close ();
			} catch (Exception) {
				// The test is over and the listener gone.
			}
		}

		public void Dispose ()
		{
			listener.Stop ();
		}
	}
}
