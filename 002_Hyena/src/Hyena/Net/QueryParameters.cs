/*
 * Collects request parameters as strings in an ordinal SortedDictionary, so Pairs,
 * BuildQueryString and the multipart body all list keys in the same order. Values go through the
 * static ToString on the way in, except through the indexer setter, which stores the string as
 * given. A null value is kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Hyena.Net
{
	/// <summary>
	/// Request parameters, kept sorted by key (OAuth 1.0a signs them in that order). Values are
	/// stored as strings: booleans as "true"/"false", numbers in invariant form. Adding a key
	/// again replaces its value.
	/// </summary>
	public class QueryParameters
	{
		readonly SortedDictionary<string, string> parameters = new SortedDictionary<string, string> (StringComparer.Ordinal);

		public QueryParameters ()
		{
		}

		public QueryParameters (params object [] keyValuePairs) : this (false, keyValuePairs)
		{
		}

		/// <summary>
		/// Pairs are given as "key", value, "key", value…; with omitEmpty, null and empty values
		/// are left out.
		/// </summary>
		public QueryParameters (bool omitEmpty, params object [] keyValuePairs)
		{
			// An odd count throws before anything is added. Each key slot must hold a string, or
			// the cast below throws InvalidCastException.
			if (keyValuePairs.Length % 2 != 0) {
				throw new ArgumentException ("Expected key/value pairs", "keyValuePairs");
			}
			for (int i = 0; i < keyValuePairs.Length; i += 2) {
				string value = ToString (keyValuePairs[i + 1]);
				// Emptiness is judged after conversion, so an empty list, which joins to "", is
				// skipped too.
				if (omitEmpty && String.IsNullOrEmpty (value)) {
					continue;
				}
				Add ((string)keyValuePairs[i], value);
			}
		}

		public QueryParameters (IDictionary<string, string> parameters)
		{
			foreach (var pair in parameters) {
				Add (pair.Key, pair.Value);
			}
		}

		public static QueryParameters FromUri (Uri uri)
		{
			return new QueryParameters (HttpUtilities.ParseQueryString (uri.Query));
		}

		static string ToString (object value)
		{
			if (value == null) {
				return null;
			} else if (value is bool) {
				return (bool)value ? "true" : "false";
			} else if (value is IFormattable) {
				// Invariant culture keeps 1.5 as "1.5" whatever decimal separator the current
				// culture uses.
				return ((IFormattable)value).ToString (null, CultureInfo.InvariantCulture);
			} else if (value is IEnumerable && !(value is string) && !(value is Hyena.Json.IJsonCollection)) {
				var items = new List<string> ();
				foreach (var item in (IEnumerable)value) {
					items.Add (ToString (item));
				}
				return String.Join (",", items);
			}
			return value.ToString ();
		}

		public void Add (string key, object value)
		{
			parameters[key] = ToString (value);
		}

		public string this[string key] {
			get {
				string value;
				return parameters.TryGetValue (key, out value) ? value : null;
			}
			set { parameters[key] = value; }
		}

		public bool TryGetValue (string key, out string value)
		{
			return parameters.TryGetValue (key, out value);
		}

		public bool ContainsKey (string key)
		{
			return parameters.ContainsKey (key);
		}

		public int Count {
			get { return parameters.Count; }
		}

		public IEnumerable<KeyValuePair<string, string>> Pairs {
			get { return parameters; }
		}

		/// <summary>
		/// "k=v&amp;k=v", keys and values percent-encoded (RFC 3986).
		/// </summary>
		public string BuildQueryString ()
		{
			var builder = new StringBuilder ();
			foreach (var pair in parameters) {
				if (builder.Length > 0) {
					builder.Append ('&');
				}
				builder.Append (HttpUtilities.UrlEncode (pair.Key));
				builder.Append ('=');
				// A null value is written as "key=" with nothing after the equals sign.
				builder.Append (HttpUtilities.UrlEncode (pair.Value ?? String.Empty));
			}
			return builder.ToString ();
		}

		/// <summary>
		/// A multipart/form-data body: one part per parameter, then the file.
		/// </summary>
		public byte [] BuildMultiPartQueryString (string boundary, FileData file)
		{
			using (var stream = new MemoryStream ()) {
				foreach (var pair in parameters) {
					// Values go in raw, without percent-encoding, and a null value writes an empty
					// part.
					Write (stream, String.Format ("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n",
						boundary, pair.Key, pair.Value));
				}
				if (file != null) {
					Write (stream, String.Format ("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
						boundary, file.Name, file.FileName, file.MimeType ?? "application/octet-stream"));
					// The file bytes are copied as they are, between the UTF-8 part header and the
					// CRLF; the closing boundary then gets "--" to end the body.
					stream.Write (file.Data, 0, file.Data.Length);
					Write (stream, "\r\n");
				}
				Write (stream, String.Format ("--{0}--\r\n", boundary));
				return stream.ToArray ();
			}
		}

		static void Write (Stream stream, string text)
		{
			var bytes = Encoding.UTF8.GetBytes (text);
			stream.Write (bytes, 0, bytes.Length);
		}

		public override string ToString ()
		{
			return BuildQueryString ();
		}
	}
}
