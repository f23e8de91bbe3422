/*
 * Holds everything about one HTTP request across all of its attempts: the inputs, the live request
 * and response, retry counters, timeout bookkeeping and the received body. Subclasses decide how
 * body bytes are stored through the abstract buffer members, which HttpClient calls in a fixed
 * order: allocate, then flush once per chunk read, then finalize after the streams close. The
 * remaining members decode that raw body as UTF-8 text, query parameters or JSON.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Diagnostics;

namespace Hyena.Net
{
	[DebuggerDisplay ("HttpRequestState ID = {Id}")]
	public abstract class HttpRequestState
	{
		
		private readonly string TAG = "HttpRequestState";
		private static int last_id = 0;
		/// <summary>
		/// Each instance takes the next value of the shared static counter when it is constructed,
		/// starting from 0.
		/// </summary>
		private int id = last_id ++;
		public int Id { 
			get { return id; } 
		}

		/// <summary>
		/// HttpClient reads into this array at NextResponseReadOffset, up to NextResponseReadSize
		/// bytes, and then calls FlushResponseBuffer with the byte count actually read.
		/// </summary>
		public abstract byte [] ResponseBuffer {
			get;
		}
		
		/// <summary>
		/// Holds the complete body bytes once FinalizeResponseBuffer has run; null means no data,
		/// and ResponseData then returns null.
		/// </summary>
		public abstract byte [] ResponseDataRaw {
			get;
		}
		
		public abstract int NextResponseReadOffset {
			get;
		}
		
		public abstract int NextResponseReadSize {
			get;
		}
		
		public abstract void AllocateResponseBuffer ();
		
		public abstract void FlushResponseBuffer (int bytesRead);
		
		public abstract void FinalizeResponseBuffer ();
		
		protected HttpRequestState () {}
		
		public RequestStateHandler CompleteCallback 
		{ 
			get; set; 
		}
		
		public RequestStateHandler ReadCallback 
		{ 
			get; set; 
		}
		
		public IHttpWebRequest Request
		{ 
			get; set; 
		}
		
		public Uri RequestUri 
		{ 
			get; set; 
		}
		
		public string RequestMethod
		{ 
			get; set; 
		}

		public QueryParameters RequestContentUrlEncoded
		{ 
			get; set; 
		}
		
		public byte [] RequestContent
		{ 
			get; set; 
		}
		
		public string RequestContentType
		{ 
			get; set; 
		}
		
		public DateTime RequestTime
		{ 
			get; set; 
		}

		public FileData FileData{
			get; set;
		}

		public int RequestMaxRetryCount
		{ 
			get; set; 
		}
		
		/// <summary>
		/// Starts at 0 and is incremented by HandleFailure on each failure. A value of 0 marks the
		/// first attempt.
		/// </summary>
		public int RequestRetryCount
		{ 
			get; set; 
		}

		public ResponsePriority ResponsePriority
		{
			get; set;
		}
		
		public IHttpWebResponse Response
		{ 
			get; set; 
		}
		
		/// <summary>
		/// Set by ClearResponseTimeout; the timeout handler returns without aborting once this is
		/// true.
		/// </summary>
		public bool ResponseComplete
		{ 
			get; set; 
		}

		public ICancelable ResponseTimeoutFuture
		{ 
			get; set; 
		}
		
		public HttpStatusCode ResponseStatusCode
		{ 
			get; set; 
		}
		
		public Uri ResponseUri
		{ 
			get; set; 
		}
		
		public TimeSpan ResponseTimeout
		{ 
			get; set; 
		}
		
		/// <summary>
		/// Set just before a timeout abort and read by HandleFailure to choose the timeout retry
		/// branch.
		/// </summary>
		public bool ResponseTimedOut
		{ 
			get; set; 
		}

		public Exception ResponseException
		{
			get; set;
		}
		
		public WebExceptionStatus ResponseExceptionStatus
		{ 
			get; set; 
		}
		
		public int ResponseExpectedLength
		{ 
			get; set; 
		}
		
		public int ResponseCurrentLength
		{ 
			get; set; 
		}
		
		public Stream ResponseStream
		{
			get; set;
		}
		
		public override string ToString ()
		{
			return ResponseData;
		}
		
		public string ResponseData 
		{
			get { return ResponseDataRaw == null ? null : Encoding.UTF8.GetString (ResponseDataRaw); }
		}
		
		public QueryParameters GetResponseBodyAsQueryParameters ()
		{
			return new QueryParameters (HttpUtilities.ParseQueryString (ResponseData));
		}
		
		/// <summary>
		/// Decodes and parses the body again on every access; it returns null when there is no
		/// body.
		/// </summary>
		public Json.JsonObject JsonObject {
			get {
				if (ResponseData == null) {
					return null;
				}
				return Json.Deserializer.Deserialize<Json.JsonObject> (ResponseData);
			}
		}

		public Json.JsonArray JsonArray {
			get {
				return Json.Deserializer.Deserialize<Json.JsonArray> (ResponseData);
			}
		}
		
		/// <summary>
		/// Returns the JSON body's "error_description" string. A missing body gives null, and a
		/// parse failure is logged and also gives null.
		/// </summary>
		public string Error {
			get {
				string error = null;
				try {
					Json.JsonObject response = JsonObject;
					if (response != null) {
						error = response.GetValueOrDefault<string> ("error_description");
					}
				} catch (Exception e) {
					Log.Error (TAG, e, "Exception getting error from response");
				}
				
				return error;
			}
		}
		
	}
}
