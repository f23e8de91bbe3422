namespace Hyena.Net
{
	/// <summary>
	/// Declared in progression order, so values are 0, 1 and 2; Failed (3) marks a sign-in that
	/// ended in an error.
	/// </summary>
	public enum AuthenticationStatus {
		NotAuthenticated,
		Authenticating,
		Authenticated,
		Failed
	}
}
