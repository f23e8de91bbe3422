using System.Net;

using Java.Net;

namespace Hyena.Net.Android
{
	public static class HttpStatusCodeExtensions
	{
		/// <summary>
		/// Success for 1xx, 2xx and 3xx codes, ProtocolError for the rest.
		/// </summary>
		public static WebExceptionStatus GetWebExceptionStatus (this HttpStatus status)
		{
			int code = (int)status;
			return code > 0 && code < 400 ? WebExceptionStatus.Success : WebExceptionStatus.ProtocolError;
		}
	}
}
