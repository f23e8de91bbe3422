/*
 * Incrementally parses an HTTP/1.0 or HTTP/1.1 response's status line and headers from raw bytes
 * into an HttpResponse, stopping at the blank line that ends the headers. The state field records
 * which part is being read: 0 for the version, 1 for the status code, 2 for the reason phrase, 3
 * for a header name and 4 for a header value. Because state, status_code and builder persist
 * between calls, Write can be fed successive chunks. It returns how many bytes it consumed, so the
 * caller can find where the body starts.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;

namespace Hyena.Net.Http
{
	public sealed class HttpResponseParser
	{
		const string TAG = "HttpResponseParser";
		
		int state;
		int status_code;
		string header_name;
		StringBuilder builder = new StringBuilder ();

		public HttpResponse Response { get; private set; }
		public bool IsFinished { get; private set; }
		
		public int Write (byte [] src)
		{
			return Write (src, 0, src.Length);
		}

		public int Write (byte [] src, int offset, int length)
		{
			int used = 0;
			// From here on, length is the exclusive end index, clamped to the array; e.g. offset
			// 10, length 5 and a 12-byte array give an end of 12.
			length = Math.Min (src.Length, length + offset);

			if (Response == null)
				Response = new HttpResponse ();

			for (int i = offset; i < length && IsFinished == false; i++, used++) {
				// Each byte is cast straight to a char, so multi-byte UTF-8 sequences are not
				// decoded.
				char c = (char) src[i];
				switch (state) {
					case 0:
						if (c == ' ') {
							string http_version = builder.ToString ();
							if (http_version != "HTTP/1.1" && http_version != "HTTP/1.0") {
								Log.Error (TAG, "Invalid or unsupported HTTP response: {0}", http_version);
								throw new WebException ("Invalid or unsupported HTTP response");
							}
							builder.Clear ();
							state = 1; // move to parsing status code
						} else {
							builder.Append (c);
						}
						break;
					case 1:
						if (Char.IsDigit (c)) {
							// Builds the code one decimal digit at a time: "404" gives 4, then 40,
							// then 404.
							status_code = 10 * status_code + (c - '0');
						} else if (c == ' ') {
							Response.StatusCode = (HttpStatusCode) status_code;
							state = 2; // move to parsing message after status code
						} else {
							throw new WebException ("Invalid HTTP status code (not a number)");
						}
						break;
					case 2:
						if (c == '\n') {
							Response.StatusDescription = builder.ToString ();
							builder.Clear ();
							state = 3; // move to parsing HTTP header
						} else if (c != '\r') {
							builder.Append (c);
						}
						break;
					case 3:
						// empty line signifies end of HTTP header, can be only \n
						if (c == '\n') {
							state = 5;
							IsFinished = true;
							// The break below skips the loop's own increment, so the final newline
							// is counted here.
							used++;
						} else if (c == ':') {
							header_name = builder.ToString ();
							builder.Clear ();
							state = 4;
						} else {
							builder.Append (c);
						}
						break;
					case 4:
						if (c == '\n') {
							// The header name is kept exactly as read, with no trimming or case
							// change.
							Response.Headers[header_name] = builder.ToString ();
							builder.Clear ();
							state = 3; // move to next header
						} else {
							// trim any leading white space
							if (builder.Length == 0 && Char.IsWhiteSpace (c))
								continue;
							if (c != '\r') {
								builder.Append (c);
							}
						}
						break;
					case 5:
						IsFinished = true;
						break;
				}
				
				if (IsFinished)
					break;
			}
			
			return used;
		}
	}
}
