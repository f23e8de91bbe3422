/*
 * Exposes an `HttpURLConnection` as an `IHttpWebResponse`. Status, headers and lengths are read
 * live from the connection each time they are requested. `GetResponseStream` picks the error
 * stream for failing statuses and adds gzip decompression when the response is gzip-encoded.
 * `Close` disconnects the underlying connection.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using Java.Net;
using Hyena;

namespace Hyena.Net.Android
{
	public class AndroidHttpWebResponse : IHttpWebResponse
	{
		HttpURLConnection connection;
		AndroidHttpWebRequest request;
		
		public AndroidHttpWebResponse (HttpURLConnection connection, AndroidHttpWebRequest request)
		{
			this.connection = connection;
			this.request = request;
		}
		
		public WebHeaderCollection Headers {
			get {
				// Builds a fresh collection on each access and joins multiple values of one header
				// with commas.
				WebHeaderCollection headers = new WebHeaderCollection();

				var header_fields = connection.HeaderFields;
				if(header_fields != null) {
					foreach(string h in header_fields.Keys) {
						// The status line is listed under a null key and is skipped.
						if(h == null) continue;
						headers.Add(h,connection.HeaderFields[h].Join(","));
		    	    }
				}
		        return headers;
			}
		}
		
		public Uri ResponseUri {
			get {
				// Reports the requested URI, not any URI the connection may have been redirected
				// to.
				return request.RequestUri;
			}
		}
		
		public HttpStatusCode StatusCode {
			get {
				return (HttpStatusCode)connection.ResponseCode;
			}
		}
		
		public string StatusDescription {
			get {
				return connection.ResponseMessage;
			}
		}
		
		public string CharacterSet {
			get { return "utf-8"; }
		}
		
		public long ContentLength {
			get { return connection.ContentLength; }
		}
		
		public string ContentType {
			get { return connection.ContentType; }
		}

#pragma warning disable 618		
		public Stream GetResponseStream () {
			// For example, a 404 with an error stream reads that stream, whereas a status of
			// exactly 300 still reads the normal input stream.
			var err_response = (int)this.StatusCode > 300 && connection.ErrorStream != null;
			var input = err_response ? connection.ErrorStream : connection.InputStream;
			if(input == null) {
				input = Stream.Null;
			}
			
			return connection.ContentEncoding == "gzip" ? 
    	       		new GZipStream(input, CompressionMode.Decompress) : input;
		}
#pragma warning restore 618
		
		public void Close() {
			connection.Disconnect ();
		}
	}
}
