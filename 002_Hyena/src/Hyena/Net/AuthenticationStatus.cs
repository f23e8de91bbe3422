namespace Hyena.Net
{
	/// <summary>
	/// Declared in progression order, so values are 0, 1 and 2.
	/// </summary>
	public enum AuthenticationStatus {
		NotAuthenticated,
		Authenticating,
		Authenticated
	}
}
