using System;
using System.Collections.Generic;
using System.Text;

namespace Hyena.Net
{
	public static class HttpUtilities
	{
		/// <summary>
		/// Percent-encodes everything but the RFC 3986 unreserved characters, as OAuth needs.
		/// </summary>
		public static string UrlEncode (string value)
		{
			if (value == null) {
				return null;
			}
			var builder = new StringBuilder ();
			foreach (byte b in Encoding.UTF8.GetBytes (value)) {
				if ((b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z') || (b >= '0' && b <= '9') ||
					b == '-' || b == '.' || b == '_' || b == '~') {
					builder.Append ((char)b);
				} else {
					builder.AppendFormat ("%{0:X2}", b);
				}
			}
			return builder.ToString ();
		}

		public static string UrlDecode (string value)
		{
			return value == null ? null : Uri.UnescapeDataString (value.Replace ('+', ' '));
		}

		/// <summary>
		/// Splits "a=1&amp;b=2" (a leading '?' is skipped) into decoded pairs; a later repeat of a
		/// key wins.
		/// </summary>
		public static IDictionary<string, string> ParseQueryString (string query)
		{
			var result = new Dictionary<string, string> ();
			if (String.IsNullOrEmpty (query)) {
				return result;
			}
			foreach (var pair in query.TrimStart ('?').Split ('&')) {
				if (pair.Length == 0) {
					continue;
				}
				int eq = pair.IndexOf ('=');
				if (eq < 0) {
					result[UrlDecode (pair)] = String.Empty;
				} else {
					result[UrlDecode (pair.Substring (0, eq))] = UrlDecode (pair.Substring (eq + 1));
				}
			}
			return result;
		}
	}
}
