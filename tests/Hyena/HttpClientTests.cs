/*
 * Exercises the HTTP client and an OAuth web service against a local test server whose handler
 * decides each status and body, while hit counts or recorded paths show how many attempts were
 * made. Get wraps the callback-based PerformHttp in a wait with a 20-second limit and returns the
 * final request state. The tests cover a retryable status, the attempt limit, a response timeout,
 * the password grant, a token refresh after a 401, and a multipart upload.
 */
using System;
using System.Net;
using System.Threading;

using Hyena.Net;
using Hyena.Net.OAuth;
using Xunit;

namespace Selbevio.Tests
{
	public class HttpClientTests
	{
		/// <summary>
		/// Blocks until the callback hands over its state; if it never completes, the test fails
		/// with a message instead of hanging.
		/// </summary>
		static HttpRequestState Get (HttpClient client, Uri uri)
		{
			HttpRequestState result = null;
			var done = new ManualResetEventSlim ();
			client.PerformHttp (uri, state => { result = state; done.Set (); });
			Assert.True (done.Wait (TimeSpan.FromSeconds (20)), "request did not complete");
			return result;
		}

		[Fact]
		public void RetriesRetryableStatusThenSucceeds ()
		{
			int hits = 0;
			// The first hit gets 503 and later hits get 200; Interlocked keeps the count right if
			// the server answers on several threads.
			using (var server = new TestHttpServer ((request, body) =>
				Interlocked.Increment (ref hits) == 1 ? (503, "text/plain", "busy") : (200, "text/plain", "hello"))) {
				// A 10 ms retry wait keeps the test fast.
				var client = new HttpClient { RequestRetryStatusCodesWaitTime = TimeSpan.FromMilliseconds (10) };

				var state = Get (client, new Uri (server.BaseUri, "/data"));

				Assert.Equal (HttpStatusCode.OK, state.ResponseStatusCode);
				Assert.Equal ("hello", state.ResponseData);
				Assert.Null (state.ResponseException);
				// Two hits: the failed attempt and one retry.
				Assert.Equal (2, hits);
			}
		}

		[Fact]
		public void GivesUpAfterMaxAttempts ()
		{
			int hits = 0;
			using (var server = new TestHttpServer ((request, body) => {
				Interlocked.Increment (ref hits);
				return (500, "application/json", "{\"error_description\":\"broken\"}");
			})) {
				// A count of 2 means two attempts in all, as the hit count shows, not two retries
				// after the first.
				var client = new HttpClient {
					DefaultMaxRequestRetryCount = 2,
					RequestRetryStatusCodesWaitTime = TimeSpan.FromMilliseconds (10)
				};

				var state = Get (client, new Uri (server.BaseUri, "/data"));

				Assert.Equal (HttpStatusCode.InternalServerError, state.ResponseStatusCode);
				// Error is read from the error_description field of the JSON body.
				Assert.Equal ("broken", state.Error);
				Assert.Equal (2, hits);
			}
		}

		[Fact]
		public void RetriesAfterTimeout ()
		{
			int hits = 0;
			using (var server = new TestHttpServer ((request, body) => {
				if (Interlocked.Increment (ref hits) == 1) {
					// The first response sleeps 4 s, past the 1.5 s timeout, so the client drops
					// it and retries; the second returns at once.
					Thread.Sleep (4000);
				}
				return (200, "text/plain", "late");
			})) {
				var client = new HttpClient { DefaultResponseTimeout = TimeSpan.FromMilliseconds (1500) };

				var state = Get (client, new Uri (server.BaseUri, "/slow"));

				Assert.Equal (HttpStatusCode.OK, state.ResponseStatusCode);
				Assert.Equal ("late", state.ResponseData);
				// A count of 1 records the single retry after the timeout.
				Assert.Equal (1, state.RequestRetryCount);
			}
		}

		/// <summary>
		/// Points the API base and both token endpoints at the test server; the password and
		/// refresh requests share /token and are told apart by grant_type.
		/// </summary>
		class TokenService : OAuthWebService
		{
			public Uri Base;
			protected override Uri ApiBaseUri { get { return new Uri (Base, "/api/"); } }
			protected override Uri OAuthAccessTokenUri { get { return new Uri (Base, "/token"); } }
			protected override Uri OAuthRefreshTokenUri { get { return new Uri (Base, "/token"); } }
		}

		[Fact]
		public void OAuth2TokenRequestAndRefreshAfter401 ()
		{
			// The password grant issues a1/r1, the refresh with r1 issues a2/r2, and /api/me
			// accepts only a2; anything else, including /api/me with a1, gets 401.
			using (var server = new TestHttpServer ((request, body) => {
				var form = HttpUtilities.ParseQueryString (body);
				if (request.Url.AbsolutePath == "/token" && form["grant_type"] == "password" && form["password"] == "pw") {
					return (200, "application/json", "{\"access_token\":\"a1\",\"refresh_token\":\"r1\",\"expires_in\":3600}");
				} else if (request.Url.AbsolutePath == "/token" && form["grant_type"] == "refresh_token" && form["refresh_token"] == "r1") {
					return (200, "application/json", "{\"access_token\":\"a2\",\"refresh_token\":\"r2\",\"expires_in\":3600}");
				} else if (request.Url.AbsolutePath == "/api/me" && request.Headers["Authorization"] == "Bearer a2") {
					return (200, "application/json", "{\"name\":\"me\"}");
				}
				return (401, "text/plain", null);
			})) {
				var credentials = new OAuth2Credentials { ClientId = "id", ClientSecret = "secret" };
				var service = new TokenService { Base = server.BaseUri, Credentials = credentials };
				var authenticated = new ManualResetEventSlim ();
				service.AuthenticationStatusChanged += (o, e) => {
					if (e.NewStatus == AuthenticationStatus.Authenticated) {
						authenticated.Set ();
					}
				};

				service.Authenticate (AuthenticationMethod.OAuth2_Password, "user", "pw");
				Assert.True (authenticated.Wait (TimeSpan.FromSeconds (20)));
				Assert.Equal ("a1", credentials.AccessToken);

				// The first /api/me call with a1 gets 401, the service refreshes at /token, and
				// the repeated call with a2 succeeds, giving the path sequence asserted below.
				var state = Get (service, new Uri (server.BaseUri, "/api/me"));

				Assert.Equal (HttpStatusCode.OK, state.ResponseStatusCode);
				Assert.Equal ("me", state.JsonObject["name"]);
				Assert.Equal ("a2", credentials.AccessToken);
				Assert.Equal ("r2", credentials.RefreshToken);
				Assert.Equal (new [] { "/token", "/api/me", "/token", "/api/me" }, server.Paths);
			}
		}

		[Fact]
		public void A401AfterARefreshEndsTheRequest ()
		{
			// Every token request succeeds but every API call gets 401, so after one refresh the
			// 401 goes back to the caller.
			using (var server = new TestHttpServer ((request, body) => request.Url.AbsolutePath == "/token"
				? (200, "application/json", "{\"access_token\":\"a1\",\"refresh_token\":\"r1\",\"expires_in\":3600}")
				: (401, "text/plain", null))) {
				var credentials = new OAuth2Credentials { ClientId = "id", ClientSecret = "secret" };
				var service = new TokenService { Base = server.BaseUri, Credentials = credentials };
				var authenticated = new ManualResetEventSlim ();
				service.AuthenticationStatusChanged += (o, e) => {
					if (e.NewStatus == AuthenticationStatus.Authenticated) {
						authenticated.Set ();
					}
				};
				service.Authenticate (AuthenticationMethod.OAuth2_Password, "user", "pw");
				Assert.True (authenticated.Wait (TimeSpan.FromSeconds (20)));

				var state = Get (service, new Uri (server.BaseUri, "/api/denied"));

				Assert.Equal (HttpStatusCode.Unauthorized, state.ResponseStatusCode);
				// Exactly one refresh and one repeated call follow the first token fetch.
				Assert.Equal (new [] { "/token", "/api/denied", "/token", "/api/denied" }, server.Paths);
			}
		}

		/// <summary>
		/// A file upload (a user's picture) is sent as a plain multipart body that the server reads.
		/// </summary>
		[Fact]
		public void UploadsAFileAsMultipartForm ()
		{
			using (var server = new TestHttpServer ((request, body) =>
				body.Contains ("filename=\"image.jpg\"") && body.Contains ("JPEGDATA") ? (200, "text/plain", "ok") : (400, "text/plain", "bad"))) {
				// With the attempt limit at one, the upload is sent once.
				var client = new HttpClient { Session = new HttpSession (), DefaultMaxRequestRetryCount = 1 };
				HttpRequestState state = null;
				var done = new ManualResetEventSlim ();
				// The file is sent as ASCII bytes with a field name, file name and content type;
				// the server answers ok only when the body text holds both the filename attribute
				// and those bytes.
				client.PerformHttp (new Uri (server.BaseUri, "/upload"), new QueryParameters (), s => { state = s; done.Set (); },
					file: new FileData (System.Text.Encoding.ASCII.GetBytes ("JPEGDATA"), "picture", "image.jpg", "image/jpeg"));
				Assert.True (done.Wait (TimeSpan.FromSeconds (20)), "request did not complete");

				Assert.Null (state.ResponseException);
				Assert.Equal ("ok", state.ResponseData);
			}
		}
	}
}
