/*
 * Declares a callback that takes an HttpRequestState.
 */
namespace Hyena.Net
{
	public delegate void RequestStateHandler (HttpRequestState requestState);
}
