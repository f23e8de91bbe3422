/*
 * Serves registered audio streams to a local player over HTTP on 127.0.0.1. Start binds an
 * HttpListener to a random high port and runs a pool thread that accepts connections one round at
 * a time, with OnGetContext serving each on its callback thread. RegisterStream maps a unique URL
 * to a stream. A request looks up that URL and may reload the stream through StreamManager for
 * range or repeat requests. It then writes headers and copies bytes until the declared length has
 * gone out. The monitor lock guards the listener and the registration table, which Stop clears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Selbevio.Android.Util;
using Hyena;
using Hyena.Collections;
using Syroza;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;

namespace Selbevio.Android
{
	public sealed class AudioStreamHttpProxy
	{
		const string TAG = "AudioStreamHttpProxy";

		private AudioStreamHttpProxy ()
		{
		}
		/// <summary>
		/// Lazy builds the single instance the first time Instance is read, and its default mode
		/// allows only one construction even when threads race.
		/// </summary>
		static readonly Lazy<AudioStreamHttpProxy> instance = new Lazy<AudioStreamHttpProxy> ( () => {
			return new AudioStreamHttpProxy ();
		});

		public static AudioStreamHttpProxy Instance {
			get {
				return instance.Value;
			}
		}

		Uri uri_prefix;
		HttpListener http_listener = new HttpListener ();
		readonly object monitor = new object ();

		/// <summary>
		/// Keys are absolute URI strings. Entries leave through DeregisterStream, ClearStreams and
		/// Stop, and also on their first request when the resource cannot handle ranges.
		/// </summary>
		Dictionary<string, ProxyResource> registered_streams = new Dictionary<string, ProxyResource> ();

		/// <summary>
		/// When true, responses use chunked transfer encoding and no Content-Length is set.
		/// </summary>
		public bool SendChunked { get; set; }

		/// <summary>
		/// Range handling and stream reloading depend on this; while it is null, no request is
		/// treated as range-capable.
		/// </summary>
		public AudioStreamManager StreamManager { get; set; }

		public void Stop ()
		{
			lock (monitor) {
				Log.Info (TAG, "Stopping");
				try {
					registered_streams.Clear ();
					http_listener.Stop ();
					Log.Info (TAG, "Stopped");
				} catch (Exception e) {
					Log.Error (TAG, e, "Exception thrown stopping the HTTPListener: {0}", http_listener);
				}
			}
		}

		public void Start ()
		{
			lock (monitor) {
				// A second Start while listening returns early, so calling it repeatedly is
				// harmless.
				if (http_listener.IsListening) {
					Log.Info (TAG, "Not starting; already listening");
					return;
				}

				Log.Info (TAG, "Starting");

				string real_port_prefix = null;
				var rand = new Random ();
				Exception ex = null;

				// Find a random port that works, 100 attempts max
				for (int i = 0; i < 100; ++i) {
					try {
						// Random.Next excludes its upper bound, so ports fall in 49152 to 65534.
						// Prefixes are cleared each try so a port that failed to bind is not kept.
						real_port_prefix = string.Format ("http://127.0.0.1:{0}/m/", rand.Next (49152, 65535));

						http_listener.Prefixes.Clear ();
						http_listener.Prefixes.Add (real_port_prefix);
						http_listener.Start ();
						ex = null;
						break;

					} catch (Exception e) {
						Log.Error (TAG, e, "Exception while starting to listen/bind");
						ex = e;
					}
				}
				// If all 100 binds fail, the last exception is rethrown and uri_prefix keeps its
				// old value.
				if (ex != null)
					throw ex;

				uri_prefix = new Uri (real_port_prefix);
				using (var listening_started = new ManualResetEvent (false)) {
					ThreadPool.QueueUserWorkItem (ListenThread, listening_started);
					listening_started.WaitOne ();
				}
			}
		}

		public Uri RegisterStream (AudioStream stream, bool automaticallyDeregister = true)
		{
			return RegisterStream (new ProxyResource(stream.PlaybackKey, stream, 
				stream.ResponseType, stream.TotalLength, automaticallyDeregister));
		}
		public Uri RegisterStream (ObjectKey objectKey, Stream stream, Syroza.Selbevio.Player.MediaType type, int length, bool automaticallyDeregister = true)
		{
			return RegisterStream (new ProxyResource(objectKey, stream, type, length, automaticallyDeregister));
		}
		private Uri RegisterStream (ProxyResource resource)
		{
			lock (monitor) {
				var uri = new Uri (uri_prefix, resource.Uri);
				// Dictionary.Add throws on a repeated key; the GUID in each resource path keeps
				// keys distinct.
				registered_streams.Add (uri.AbsoluteUri, resource);
				return uri;
			}
		}

		public void DeregisterStream (Uri uri)
		{
			lock (monitor) {
				registered_streams.Remove (uri.AbsoluteUri);
			}
		}

		public void ClearStreams ()
		{
			lock (monitor) {
				registered_streams.Clear ();
			}
		}
			

		private bool FindStream (Uri uri, out ProxyResource resource)
		{
			lock (monitor) {
				return registered_streams.TryGetValue (uri.AbsoluteUri, out resource);
			}
		}

		private void ListenThread (object state)
		{
			// Always notify -- which may or may not be true, there is a race here
			// On the other hand, the caller will always block until this method has finished
			((ManualResetEvent)state).Set ();

			try {
				while (true) {

					IAsyncResult result;
					lock (monitor) {
						// Checking IsListening under the same lock as Stop ends the loop once the
						// listener has been stopped.
						if (!http_listener.IsListening) {
							return;
						}
							
						// One accept per round: the wait ends once a connection is accepted, so the
						// next accept may start while the callback still serves the last one.
						result = http_listener.BeginGetContext (new AsyncCallback (OnGetContext), null);

					}

					if (result == null || result.AsyncWaitHandle == null) {
						Log.Error (TAG, "IAsyncResult or IAsyncResult.AsyncWaitHandle is null; should not happen");
					} else {
						// Blocks until this round's connection is accepted, then loops to begin
						// the next accept.
						result.AsyncWaitHandle.WaitOne ();
					}
				}
			} catch (Exception e) {
				Log.Error (TAG, e, "Unable to acquire a new HttpListenerContext");
			}
			// After a failure the listener is stopped, so a later Start sees it idle and binds
			// afresh.
			lock (monitor) {
				if (http_listener.IsListening) {
					Stop ();
				}
			}
		}

		/// <summary>
		/// Per-request state, built by GetResponseForRequest and then adjusted by OnGetContext once
		/// a reloaded stream is ready.
		/// </summary>
		class ProxyResponse
		{
			public ProxyResponse ()
			{
			}

			public Uri Uri { get; set; }
			public bool HandlesRanges { get; set; }
			public bool DirtyStream { get; set; }
			public Stream Instream { get; set; }
			public Stream Outstream { get; set; }
			public HttpStatusCode StatusCode { get; set; }
			public bool SendChunked { get; set; }
			public string ContentType { get; set; }

			public string ContentRange { get; set; }

			public string RangeRequest { get; set; }
			public long ContentLength { get; set; }

			public AudioStream AudioStream { get; set; }
			public bool NeedsUnload { get; set; }

			public override string ToString ()
			{
				var sb = new StringBuilder ();
				if (AudioStream != null) {
					sb.AppendFormat ("stream={0} ", AudioStream);
				}
				if (!string.IsNullOrEmpty (RangeRequest)) {
					sb.AppendFormat ("range={0}", RangeRequest);
				}
				return sb.ToString ();
			}

		}

		void OnGetContext (IAsyncResult result)
		{
			HttpListenerContext context;
			try {
				context = http_listener.EndGetContext (result);
			} catch (Exception e) {
				Log.Error (TAG, e, "Exception thrown acquiring the HttpListenerContext");
				return;
			}
			var uri = context.Request.Url;
			var ua = context.Request.UserAgent ?? string.Empty;

			ProxyResponse response = null;
			try {

				response = GetResponseForRequest (context);
				// Null means either an unknown URL or a range request that this resource cannot
				// serve; both are answered with 404.
				if (response == null) {
					var status = HttpStatusCode.NotFound;
					context.Response.StatusCode = (int)status;
					context.Response.Close ();
					return;
				}

				// Only dirty responses wait for the stream to be ready. Their length, range and
				// status are then taken from the live stream instead of the registration.
				if (response.DirtyStream && WaitForReadyStream (response.AudioStream)) {
					UpdateDirtyStreamResponse (response);
					// A ready offline-streamable stream that still reports a negative length
					// cannot serve the range, so the request gets a 416.
					if (response.AudioStream.IsOfflineStreamable && response.ContentLength < 0) {
						var status = HttpStatusCode.RequestedRangeNotSatisfiable;
						Log.Warning (TAG, "Responding {0} for {1}", status, response);
						context.Response.StatusCode = (int)status;
						context.Response.Close ();
						return;
					}
				}

				// A stream disposed before the body is written gets a 500 instead of an empty
				// body.
				if (response.AudioStream != null && response.AudioStream.IsDisposed) {
					var status = HttpStatusCode.InternalServerError;
					Log.Warning (TAG, "Responding {0} for {1}", status, response);
					context.Response.StatusCode = (int)status;
					context.Response.Close ();
					return;
				}

				if (DeviceHelper.UserAgentRequiresOctetContentType (ua)) {
					response.ContentType = "application/octet-stream";
				}

				// In the background process, persist the user agent so the background session can be filtered out
				if (Session.IsInBackgroundProcess && !string.IsNullOrEmpty (ua)) {
					string value = null;
					if (!Syroza.Services.Settings.TryGetValue<string> ("background.useragent", out value)) {
						var intent = new Intent ("com.selbevio.android.ui.settings.save");
						intent.PutExtra ("settingName", "background.useragent");
						intent.PutExtra ("settingValue", ua);
						Application.Instance.SendBroadcast (intent);
					}
				}

				context.Response.StatusCode = (int)response.StatusCode;
				context.Response.ContentType = response.ContentType;
				context.Response.Headers[HttpResponseHeader.Date] = DateTime.UtcNow.ToString ("r");
				context.Response.Headers[HttpResponseHeader.Connection] = "close";

				// Non-range resources say so with Accept-Ranges: none; range-capable ones echo
				// Content-Range only when the stream supplied one.
				if (!response.HandlesRanges) {
					context.Response.Headers[HttpResponseHeader.AcceptRanges] = "none";
				} else if (!string.IsNullOrEmpty (response.ContentRange)) {
					context.Response.Headers[HttpResponseHeader.ContentRange] = response.ContentRange;
				}

				if (response.SendChunked) {
					context.Response.SendChunked = true;
				} else {
					context.Response.ContentLength64 = response.ContentLength;
				}

				// This adds the ICY-META headers that let clients know about metadata
				if (!DeviceHelper.DeviceCanSeek) {
					var meta_request_header = context.Request.Headers["Icy-MetaData"]
						?? context.Request.Headers["icy-metadata"];
					if (meta_request_header == "1") {
						// The interval is the body length plus 10, for example 1000010 for a
						// 1000000-byte body, so the first metadata point lies past the end of the
						// body.
						context.Response.Headers["icy-metaint"] = (response.ContentLength + 10).ToString ();
					}
				}

				var copied = ProxyStream (response);

			} catch (ObjectDisposedException ex) {
				if (ex.ObjectName == "RingBuffer") {
					// This is a somewhat common scenario on disconnect
					Log.Info (TAG, "Buffer disposed in OnGetContext handling for {0}", response);
				} else {
					Log.Error (TAG, ex, "Object Disposed Exception thrown in OnGetContext handling for {0}", response);
				}
			} catch (Exception e) {
				Log.Error (TAG, e, "Exception thrown in OnGetContext handling for {0}", response);
			} finally {
				// The response is always closed, and a stream loaded just for this request is
				// unloaded, unless it was already disposed.
				context.Response.Close ();
				if (response != null && response.NeedsUnload && response.AudioStream != null && !response.AudioStream.IsDisposed) {
					StreamManager.Unload (response.AudioStream);
				}
			}
		}

		private ProxyResponse GetResponseForRequest (HttpListenerContext context)
		{
			var uri = context.Request.Url;
			ProxyResource resource;
			ProxyResponse response;
			lock (monitor) {
				if (!FindStream (uri, out resource)) {
					return null;
				}
					
				// An empty header, or one that is exactly "0-", counts as a full request and is
				// answered 200.
				string range = context.Request.Headers[HttpRequestHeader.Range.ToString ()];
				if (string.IsNullOrEmpty (range) || range == "0-") {
					range = null;
				}

				// If these are available (on-device playback), we handle ranges
				// Server is responsible for AutomaticallyDeregistering the stream
				var handles_ranges = StreamManager != null && resource.AudioStream != null && !resource.AutomaticallyDeregister;
				// Ranges need a manager, an AudioStream and a resource that is not
				// auto-deregistered; a range on any other resource is refused.
				if (!handles_ranges && range != null) {
					return null;
				}

				response = new ProxyResponse () {
					Uri = uri,
					ContentType = resource.AudioStream != null
						&& resource.AudioStream.ResponseType == MediaType.AAC ? "audio/mp4" : "audio/mpeg",
					SendChunked = SendChunked,
					StatusCode = range == null ? HttpStatusCode.OK : HttpStatusCode.PartialContent,
					DirtyStream = range != null || resource.DirtyStream,
					NeedsUnload = false,

					RangeRequest = range,
					HandlesRanges = handles_ranges,

					ContentRange = null,
					ContentLength = resource.Length,

					AudioStream = resource.AudioStream,
					Instream = resource.Stream,
					Outstream = context.Response.OutputStream,
				};

				// Resources that cannot serve ranges are one-shot: the first request removes them,
				// and later requests get 404.
				if (!response.HandlesRanges) {
					DeregisterStream (response.Uri);
				}
			}

			// A disposed stream is returned unchanged so that OnGetContext answers 500 without
			// loading anything.
			if (response.AudioStream != null && response.AudioStream.IsDisposed) {
				return response;
			}

			// The first request uses the registered stream and marks the resource dirty. Each
			// later request loads a fresh stream for its range and flags it for unloading when the
			// response ends.
			if (resource.DirtyStream) {
				var loaded = StreamManager.Load (response.AudioStream.PlaybackKey, response.AudioStream.RequestedQuality,
					response.AudioStream.IsManualPlay, response.RangeRequest);
				response.AudioStream = loaded;
				response.NeedsUnload = true;
			} else {
				resource.DirtyStream = true;
			}

			return response;
		}

		void UpdateDirtyStreamResponse (ProxyResponse response)
		{
			// The stream becomes the byte source, and its status replaces the 200 or 206 picked
			// from the request.
			response.ContentLength = response.AudioStream.TotalLength;
			response.ContentRange = response.AudioStream.ContentRange;
			response.StatusCode = response.AudioStream.StatusCode;
			response.Instream = response.AudioStream;

			// We restarted an existing download and fulfilled the request
			if (response.StatusCode == HttpStatusCode.OK && response.RangeRequest != null) {
				response.RangeRequest = null;
			}
		}

		long ProxyStream (ProxyResponse response)
		{
			// Each call gets its own zeroed buffer, since callbacks may overlap.
			var send_buffer = new byte[4096];

			int read = 0;
			long total = 0;
			bool try_again = false;
			// The copy stops at ContentLength, so a negative or zero length writes no body.
			while (total < response.ContentLength) {

				if ((read = response.Instream.Read (send_buffer, 0, send_buffer.Length)) > 0) {
					try_again = false;
					response.Outstream.Write (send_buffer, 0, read);
					total += read;

				} else {
					if (response.AudioStream != null) {

						// && binds tighter than ||, so a disposed stream ends the copy at once,
						// while a fully loaded one ends it only after two empty reads in a row.
						if (try_again && response.AudioStream.IsFullyLoaded || response.AudioStream.IsDisposed) {

							// This is a ToC-less MP4 edge case.
							// There's a missing moof box to cap off the end and tell us we're done.
							var missing = response.ContentLength - total;
							// For example, with ContentLength 5000 and total 4990, the 10 missing
							// bytes are written from the buffer so the declared length is met.
							if (response.AudioStream.IsOfflineStreamable && missing <= 16) {
								response.Outstream.Write (send_buffer, 0, (int)missing);
								total = response.ContentLength;
							} else {
								Log.Warning (TAG, "Terminating stream {0} with {1} bytes remaining", response, missing);
							}
							break;
						}

						try_again = true;
						// An empty read waits for more download progress; a stream that closes or
						// is disposed meanwhile ends the copy early.
						if (!WaitForStreamProgress (response.AudioStream)) {
							break;
						}
					} else {
						// Streams that are not AudioStreams have no progress events, so empty
						// reads are retried every 50 ms.
						Thread.Sleep (50);
					}
				}
			}

			return total;
		}

		bool WaitForReadyStream (AudioStream stream)
		{
			if (stream == null || stream.IsDisposed) {
				return false;
			}

			var wait = new ManualResetEvent (false);
			Action<AudioStream> while_loading = (s) => wait.Set ();
			Action<AudioStream, TrackPlaybackInfoError, Exception> error = (s, err, ex) => wait.Set ();

			// Handlers are attached before IsReady is checked, so a Ready or Error raised between
			// the check and the wait still releases it.
			stream.Ready += while_loading;
			stream.Error += error;
			if (!stream.IsReady && !stream.IsDisposed) {
				wait.WaitOne ();
			}
			stream.Ready -= while_loading;
			stream.Error -= error;

			// An Error also wakes the wait, so true only means the stream was not disposed, not
			// that it is ready.
			return !stream.IsDisposed;
		}

		bool WaitForStreamProgress (AudioStream stream)
		{
			if (stream == null || stream.IsDisposed) {
				return false;
			}

			var wait = new ManualResetEventSlim ();
			// BytesBuffered is read before subscribing and compared afterwards, so progress made
			// in that gap skips the wait.
			var buffered = stream.BytesBuffered;
			bool unexpected_close = false;
			Action<AudioStream> while_loading = (s) => wait.Set ();
			Action<AudioStream, TrackPlaybackInfoError, Exception> error = (s, err, ex) => wait.Set ();
			Action<AudioStream> closing = (s) => { unexpected_close = true; wait.Set (); };

			stream.FullyLoaded += while_loading;
			stream.DownloadProgress += while_loading;
			stream.Error += error;
			stream.Closing += closing;

			if (!stream.IsFullyLoaded && stream.BytesBuffered == buffered) {
				// The loop re-waits in one-second slices and exits only when an event sets the
				// signal.
				while(!wait.Wait(1000)) {
				}
			} else if (stream.IsFullyLoaded) {
				// Don't trigger DownloadProgress for the same reason we don't send one in AudioStreamManager
				Thread.Sleep (50);
			}

			stream.FullyLoaded -= while_loading;
			stream.DownloadProgress -= while_loading;
			stream.Error -= error;
			stream.Closing -= closing;

			// A Closing event, or disposal, tells ProxyStream to stop copying.
			return !unexpected_close && !stream.IsDisposed;
		}

		private class ProxyResource
		{
			public ProxyResource (ObjectKey objectKey, Stream stream, MediaType type, long length, bool automaticallyDeregister)
			{
				ObjectKey = objectKey;
				Stream = stream;
				Length = length;
				AutomaticallyDeregister = automaticallyDeregister;
				DirtyStream = false;

				// The path takes the key's string form, a fresh GUID and an extension from the
				// media type, so each registration gets a distinct URL even for the same key.
				string uri = string.Format ("{0}.{1}.{2}",
					objectKey, Guid.NewGuid().ToString(),
					type == MediaType.AAC ? "mp4" : "mp3");

				Uri = new Uri (uri, UriKind.Relative);
			}

			public Uri Uri { get; private set; }
			public ObjectKey ObjectKey { get; private set; }
			public Stream Stream { get; private set; }
			public long Length { get; private set; }
			public AudioStream AudioStream { get { return Stream as AudioStream; } }

			// Streams registered without ids are deregistered automatically after their first request
			public bool AutomaticallyDeregister { get; private set; }
			public bool DirtyStream { get; set; }
		}
	}
}
