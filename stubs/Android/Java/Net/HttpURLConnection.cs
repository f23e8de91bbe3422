// Stand-in of the Android platform: java.net.HttpURLConnection. It does real HTTP by handing the
// request on to System.Net.Http: a request with no body goes out on Connect, one with a body once
// the response is first read, carrying what was written to OutputStream. Redirects are followed,
// the body is passed on undecoded, and there is no time limit (the caller aborts through
// Disconnect). Transfer-Encoding is the connection's own business, so a caller's value is not sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace Java.Net {

	public class HttpURLConnection : URLConnection {

		static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient (new HttpClientHandler {
			AllowAutoRedirect = true,
			UseCookies = false,
			AutomaticDecompression = System.Net.DecompressionMethods.None
		}) { Timeout = Timeout.InfiniteTimeSpan };

		readonly object monitor = new object ();
		readonly CancellationTokenSource cancel = new CancellationTokenSource ();
		MemoryStream output;
		HttpResponseMessage response;
		Stream body;

		protected internal HttpURLConnection (URL url)
			: base (url)
		{
			RequestMethod = "GET";
		}

		public virtual string RequestMethod { get; set; }

		public virtual void SetFixedLengthStreamingMode (int contentLength)
		{
		}

		public virtual void SetChunkedStreamingMode (int chunklen)
		{
		}

		public override void Connect ()
		{
			if (!DoOutput)
				GetResponse ();
		}

		public virtual void Disconnect ()
		{
			cancel.Cancel ();
			lock (monitor) {
				if (body != null)
					body.Dispose ();
				if (response != null)
					response.Dispose ();
			}
		}

		public override Stream OutputStream {
			get {
				lock (monitor) {
					if (response != null)
						throw new InvalidOperationException ("The request has already been sent");
					return output ?? (output = new MemoryStream ());
				}
			}
		}

		HttpResponseMessage GetResponse ()
		{
			lock (monitor) {
				if (response != null)
					return response;

				var request = new HttpRequestMessage (new HttpMethod (RequestMethod), Url.ToString ());
				if (output != null)
					request.Content = new ByteArrayContent (output.ToArray ());
				foreach (var property in RequestProperties) {
					if (String.Equals (property.Key, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
						continue;
					if (!request.Headers.TryAddWithoutValidation (property.Key, property.Value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation (property.Key, property.Value);
				}

				response = client.SendAsync (request, HttpCompletionOption.ResponseHeadersRead, cancel.Token).GetAwaiter ().GetResult ();
				body = response.Content.ReadAsStream ();
				return response;
			}
		}

		public virtual HttpStatus ResponseCode {
			get { return (HttpStatus) (int) GetResponse ().StatusCode; }
		}

		public virtual string ResponseMessage {
			get { return GetResponse ().ReasonPhrase; }
		}

		public override IDictionary<string, IList<string>> HeaderFields {
			get {
				var fields = new Dictionary<string, IList<string>> (StringComparer.OrdinalIgnoreCase);
				var message = GetResponse ();
				foreach (var header in message.Headers.Concat (message.Content.Headers))
					fields [header.Key] = header.Value.ToList ();
				return fields;
			}
		}

		public override int ContentLength {
			get {
				long? length = GetResponse ().Content.Headers.ContentLength;
				return length.HasValue && length.Value <= Int32.MaxValue ? (int) length.Value : -1;
			}
		}

		public override string ContentType {
			get {
				var type = GetResponse ().Content.Headers.ContentType;
				return type == null ? null : type.ToString ();
			}
		}

		public override string ContentEncoding {
			get {
				var encodings = GetResponse ().Content.Headers.ContentEncoding;
				return encodings.Count == 0 ? null : String.Join (",", encodings);
			}
		}

		public override Stream InputStream {
			get {
				GetResponse ();
				return body;
			}
		}

		/// <summary>
		/// The body of an error response (status 400 or above); null otherwise.
		/// </summary>
		public virtual Stream ErrorStream {
			get { return (int) GetResponse ().StatusCode >= 400 ? body : null; }
		}
	}
}
