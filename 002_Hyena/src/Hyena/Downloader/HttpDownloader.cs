using System;
using System.Net;

using Hyena.Net;

namespace Hyena.Downloader
{
	/// <summary>
	/// An asynchronous GET read into State.Buffer one chunk at a time. OnBufferUpdated runs for
	/// each chunk, Progress is raised at most every quarter second, and Finished once at the end,
	/// from the HTTP thread.
	/// </summary>
	public class HttpDownloader
	{
		static readonly TimeSpan progress_interval = TimeSpan.FromSeconds (0.25);

		DownloadClient client;
		DateTime last_progress;
		volatile bool is_aborted;

		public HttpDownloader ()
		{
			BufferSize = 8192;
		}

		public int BufferSize { get; set; }
		public Uri Uri { get; set; }
		public string UserAgent { get; set; }
		public HttpDownloaderState State { get; private set; }

		public event Action<HttpDownloader> Progress;
		public event Action<HttpDownloader> Finished;

		public void Start ()
		{
			if (State != null) {
				throw new InvalidOperationException ("HttpDownloader has already been started");
			}
			State = new HttpDownloaderState ();
			client = new DownloadClient (this) { UserAgent = UserAgent };
			client.PerformHttp (Uri, OnRequestComplete, OnRequestRead);
		}

		/// <summary>
		/// Stops the transfer; Finished is still raised, without success.
		/// </summary>
		public void Abort ()
		{
			is_aborted = true;
			var state = State == null ? null : State.RequestState;
			if (state != null && state.Request != null) {
				state.Request.Abort ();
			}
		}

		void OnRequestRead (HttpRequestState requestState)
		{
			State.TotalBytesRead = requestState.ResponseCurrentLength;
			State.TotalBytesExpected = requestState.ResponseExpectedLength;
			OnBufferUpdated ();
		}

		void OnRequestComplete (HttpRequestState requestState)
		{
			State.Status = requestState.ResponseStatusCode;
			State.FailureException = is_aborted && requestState.ResponseException == null
				? new WebException ("Download aborted", WebExceptionStatus.RequestCanceled)
				: requestState.ResponseException;
			State.Success = State.FailureException == null &&
				(int)State.Status >= 200 && (int)State.Status < 300;
			OnFinished ();
		}

		protected virtual void OnBufferUpdated ()
		{
			var now = DateTime.UtcNow;
			if (now - last_progress < progress_interval) {
				return;
			}
			last_progress = now;

			var handler = Progress;
			if (handler != null) {
				handler (this);
			}
		}

		protected virtual void OnFinished ()
		{
			var handler = Finished;
			if (handler != null) {
				handler (this);
			}
		}

		/// <summary>
		/// Reads into a fixed buffer of BufferSize bytes, and sends no further attempt once the
		/// download is aborted.
		/// </summary>
		class DownloadClient : Hyena.Net.HttpClient
		{
			readonly HttpDownloader downloader;

			public DownloadClient (HttpDownloader downloader)
			{
				this.downloader = downloader;
			}

			protected override HttpRequestState AllocateRequestState ()
			{
				var state = new BufferHttpRequestState (downloader.BufferSize);
				downloader.State.RequestState = state;
				return state;
			}

			public override void PerformHttp (HttpRequestState requestState)
			{
				if (downloader.is_aborted) {
					requestState.ResponseException = new WebException ("Download aborted", WebExceptionStatus.RequestCanceled);
					OnAfterPerformHttp (requestState);
					return;
				}
				base.PerformHttp (requestState);
			}
		}
	}
}
