/*
 * Holds one cookie container that HttpClient attaches to each request.
 */
using System.Net;

namespace Hyena.Net
{
	public class HttpSession
	{
		public HttpSession ()
		{
			Cookies = new CookieContainer ();
		}
		
		public CookieContainer Cookies {
			get; private set;
		}
	}
}
