namespace Hyena.Net
{
	/// <summary>
	/// Declared in progression order, so values are 0, 1 and 2; Failed is NotAuthenticated as a
	/// sign-in that ended in an error reports it.
	/// </summary>
	public enum AuthenticationStatus {
		NotAuthenticated,
		Authenticating,
		Authenticated,
		Failed = NotAuthenticated
	}
}
