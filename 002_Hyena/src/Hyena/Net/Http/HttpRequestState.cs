/*
 * Declares a callback that receives a client and a slice of response body bytes.
 */
namespace Hyena.Net.Http
{
	public delegate void ResponseBodyReadHandler (HttpClient client, byte [] buffer, int offset, int length);
}
