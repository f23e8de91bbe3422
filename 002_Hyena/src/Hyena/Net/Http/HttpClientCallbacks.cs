using System;

namespace Hyena.Net.Http
{
	/// <summary>
	/// What HttpClient reports, in order: Connected, RequestSent, ResponseReceived, ResponseBodyRead
	/// for each chunk of the body, and Disconnected at the end, after a failure too.
	/// </summary>
	public class HttpClientCallbacks
	{
		public Action<HttpClient> Connected { get; set; }
		public Action<HttpClient> Disconnected { get; set; }
		public Action<HttpClient> RequestSent { get; set; }
		public Action<HttpClient> ResponseReceived { get; set; }
		public ResponseBodyReadHandler ResponseBodyRead { get; set; }
	}
}
