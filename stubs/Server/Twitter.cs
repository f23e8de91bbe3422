// Stand-in of Twitter's sign-in, which can't be had here (not part of the Selbevio web service): the app's
// TwitterService, pointed at this server by the developer-server setting, gets its request and access tokens
// from the server's OAuth 1.0a endpoints (Keys.cs), and /oauth/authorize is Twitter's page asking to let the
// app use the account: "Authorize app" goes back to the callback address the app gave with its request token,
// with the token's verifier; "Cancel" goes back with the denial. connectTwitter takes only an access token
// made this way.
using System.Net;
using System.Text;

namespace Server {

	static partial class Server {

		static void TwitterAuthorize (HttpListenerContext context)
		{
			var token = context.Request.QueryString ["oauth_token"];
			if (token == null || !request_tokens.TryGetValue (token, out RequestToken request) || request.Callback == null) {
				Reply (context, 400, "text/html", Encoding.UTF8.GetBytes ("<html><body>No request token to authorize.</body></html>"));
				return;
			}
			request.Verifier ??= NewToken ().Substring (0, 8);
			var back = request.Callback + (request.Callback.Contains ('?') ? "&" : "?");
			Reply (context, 200, "text/html", Encoding.UTF8.GetBytes ("<html><body><h1>Authorize app to use your account?</h1>"
				+ "<a href=\"" + WebUtility.HtmlEncode (back + "oauth_token=" + token + "&oauth_verifier=" + request.Verifier) + "\">Authorize app</a> "
				+ "<a href=\"" + WebUtility.HtmlEncode (back + "denied=" + token) + "\">Cancel</a></body></html>"));
		}
	}
}
