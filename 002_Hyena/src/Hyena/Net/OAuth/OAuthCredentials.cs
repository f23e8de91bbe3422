using System;
using System.Net;

namespace Hyena.Net.OAuth
{
	/// <summary>
	/// GetAuthorizationString and SetAuthorizationString exchange the stored authorization as one
	/// string. IsAuthorized reports whether one is held.
	/// </summary>
	public interface IOAuthCredentials
	{
		event EventHandler Changed;
		
		String ClientId {get; set;}
		String ClientSecret {get; set;}
		String CallbackVerifier {get; set;}
		Uri CallbackUri {get;}
		
		// Used for persistance/restoration
		String GetAuthorizationString();
		void SetAuthorizationString(String authorization);
		
		// Is there an authorization stored
		bool IsAuthorized { get; }
		void ResetAuthorization();

		// Use depending on the same credentials for all requests one one session, or use per-request
		void PrepareAuthorization(HttpRequestState state);
		void FinishAuthorization(HttpRequestState state, bool isTemp = false);
		void AuthorizeHttpRequestState (HttpRequestState requestState);
		void AuthorizeWebClient(WebClient webClient);
	}

	/// <summary>
	/// Values follow declaration order from 0. Anything stored as a number depends on that order,
	/// so new members go at the end.
	/// </summary>
	public enum AuthenticationMethod
	{
		None,
		OAuth1a_CallbackUrl,
		OAuth1a_OutOfBand,
		OAuth2_Facebook,
		OAuth2_Password,
		OAuth2_Selbevio_Token
	}
}
