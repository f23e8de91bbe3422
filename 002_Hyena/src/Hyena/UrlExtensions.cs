/*
 * Decodes URL text and reads selected raw query values out of a URL string without building a Uri.
 */
using System;
using System.Collections.Generic;

namespace Hyena
{
	public static class UrlExtensions
	{
		public static string Decode (string url)
		{
			return url == null ? null : Uri.UnescapeDataString (url.Replace ('+', ' '));
		}

		/// <summary>
		/// Picks the given query parameters out of a URL; a key that is absent maps to null.
		/// </summary>
		public static Dictionary<string, object> ParseParameters (string url, string [] keys)
		{
			var found = new Dictionary<string, string> ();
			int query_start = url == null ? -1 : url.IndexOf ('?');
			if (query_start >= 0) {
				string query = url.Substring (query_start + 1);
				int fragment = query.IndexOf ('#');
				if (fragment >= 0) {
					query = query.Substring (0, fragment);
				}
				foreach (var pair in query.Split ('&')) {
					int eq = pair.IndexOf ('=');
					// Pairs without '=' or with an empty key are skipped, the first value of a
					// repeated key is kept, and values stay encoded. For example, "p?x=1&x=2&y"
					// asked for x and y gives x = "1" and y = null.
					if (eq > 0 && !found.ContainsKey (pair.Substring (0, eq))) {
						found[pair.Substring (0, eq)] = pair.Substring (eq + 1);
					}
				}
			}

			var parameters = new Dictionary<string, object> ();
			foreach (var key in keys) {
				string value;
				parameters[key] = found.TryGetValue (key, out value) ? value : null;
			}
			return parameters;
		}
	}
}
