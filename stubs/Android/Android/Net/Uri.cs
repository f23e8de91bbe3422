// Stand-in of the Android platform: android.net.Uri, an address kept as its encoded text and read as
// the platform reads it: scheme ":" scheme-specific part "#" fragment, where a hierarchical part is
// "//" authority, path and "?" query. Names and values are %-encoded except A-Z a-z 0-9 _-!.~'()*.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;

namespace Android.Net {

	/// <summary>
	/// Keeps a URI as its text, finding the scheme's colon and the first '#' once; every other part
	/// is cut from that text on each read, and Parse, FromParts, WithAppendedPath and Builder all
	/// yield a StringUri built from a string.
	/// </summary>
	[Register ("android/net/Uri", DoNotGenerateAcw=true)]
	public abstract class Uri : Java.Lang.Object {

		public abstract string Scheme { get; }
		public abstract string EncodedSchemeSpecificPart { get; }
		public abstract string EncodedAuthority { get; }
		public abstract string EncodedPath { get; }
		public abstract string EncodedQuery { get; }
		public abstract string EncodedFragment { get; }
		public abstract override string ToString ();

		public string Authority {
			get { return Decode (EncodedAuthority); }
		}

		public string Path {
			get { return Decode (EncodedPath); }
		}

		public IList<string> PathSegments {
			get {
				var segments = new List<string> ();
				if (EncodedPath != null)
					foreach (string s in EncodedPath.Split ('/'))
						if (s.Length > 0)
							segments.Add (Decode (s));
				return segments;
			}
		}

		public string LastPathSegment {
			get {
				IList<string> segments = PathSegments;
				return segments.Count == 0 ? null : segments [segments.Count - 1];
			}
		}

		/// <summary>
		/// For a URI that is not hierarchical this stub gives null, since EncodedQuery is null
		/// there, whereas Android throws UnsupportedOperationException.
		/// </summary>
		public virtual string GetQueryParameter (string key)
		{
			string query = EncodedQuery;
			if (query == null)
				return null;
			string encoded = Encode (key, null);
			foreach (string pair in query.Split ('&')) {
				int eq = pair.IndexOf ('=');
				if ((eq < 0 ? pair : pair.Substring (0, eq)) == encoded)
					return eq < 0 ? "" : Decode (pair.Substring (eq + 1).Replace ('+', ' '));
			}
			return null;
		}

		public override bool Equals (object obj)
		{
			var other = obj as Uri;
			return other != null && other.ToString () == ToString ();
		}

		public override int GetHashCode ()
		{
			return ToString ().GetHashCode ();
		}

		public static Uri Parse (string uriString)
		{
			return new StringUri (uriString);
		}

		public static Uri FromParts (string scheme, string ssp, string fragment)
		{
			return new StringUri (scheme + ":" + Encode (ssp, null) + (fragment == null ? "" : "#" + Encode (fragment, null)));
		}

		public static Uri WithAppendedPath (Uri baseUri, string pathSegment)
		{
			return baseUri.BuildUpon ().AppendEncodedPath (pathSegment).Build ();
		}

		/// <summary>
		/// An opaque URI loses its scheme-specific part here, as only the hierarchical parts are
		/// copied, whereas Android's builder keeps it as its opaque part.
		/// </summary>
		public Builder BuildUpon ()
		{
			return new Builder { scheme = Scheme, authority = EncodedAuthority, path = EncodedPath, query = EncodedQuery, fragment = EncodedFragment };
		}

		const string Unreserved = "_-!.~'()*";

		public static string Encode (string s, string allow)
		{
			if (s == null)
				return null;
			var sb = new StringBuilder ();
			foreach (byte b in Encoding.UTF8.GetBytes (s)) {
				char c = (char) b;
				if (b < 128 && (char.IsLetterOrDigit (c) || Unreserved.IndexOf (c) >= 0 || (allow != null && allow.IndexOf (c) >= 0)))
					sb.Append (c);
				else
					sb.Append ('%').Append (b.ToString ("X2"));
			}
			return sb.ToString ();
		}

		public static string Decode (string s)
		{
			return s == null ? null : System.Uri.UnescapeDataString (s);
		}

		sealed class StringUri : Uri {

			readonly string text;
			readonly int colon;
			readonly int hash;

			public StringUri (string text)
			{
				this.text = text;
				int ssp_end = text.IndexOfAny (new [] { '/', '?', '#' });
				colon = text.IndexOf (':');
				if (ssp_end >= 0 && colon > ssp_end)
					colon = -1;
				hash = text.IndexOf ('#');
			}

			public override string Scheme {
				get { return colon <= 0 ? null : text.Substring (0, colon); }
			}

			public override string EncodedSchemeSpecificPart {
				get { return hash < 0 ? text.Substring (colon + 1) : text.Substring (colon + 1, hash - colon - 1); }
			}

			public override string EncodedFragment {
				get { return hash < 0 ? null : text.Substring (hash + 1); }
			}

			bool Hierarchical {
				get { return colon < 0 || EncodedSchemeSpecificPart.StartsWith ("/", StringComparison.Ordinal); }
			}

			// The hierarchical part without its query.
			string Hier {
				get {
					string ssp = EncodedSchemeSpecificPart;
					int q = ssp.IndexOf ('?');
					return q < 0 ? ssp : ssp.Substring (0, q);
				}
			}

			public override string EncodedAuthority {
				get {
					string hier = Hier;
					if (!Hierarchical || !hier.StartsWith ("//", StringComparison.Ordinal))
						return null;
					int end = hier.IndexOf ('/', 2);
					return end < 0 ? hier.Substring (2) : hier.Substring (2, end - 2);
				}
			}

			public override string EncodedPath {
				get {
					if (!Hierarchical)
						return null;
					string hier = Hier;
					if (!hier.StartsWith ("//", StringComparison.Ordinal))
						return hier;
					int end = hier.IndexOf ('/', 2);
					return end < 0 ? "" : hier.Substring (end);
				}
			}

			public override string EncodedQuery {
				get {
					if (!Hierarchical)
						return null;
					string ssp = EncodedSchemeSpecificPart;
					int q = ssp.IndexOf ('?');
					return q < 0 ? null : ssp.Substring (q + 1);
				}
			}

			public override string ToString ()
			{
				return text;
			}
		}

		[Register ("android/net/Uri$Builder", DoNotGenerateAcw=true)]
		public sealed class Builder : Java.Lang.Object {

			internal string scheme, authority, path, query, fragment;

			public Builder Scheme (string scheme)
			{
				this.scheme = scheme;
				return this;
			}

			public Builder Authority (string authority)
			{
				this.authority = Encode (authority, null);
				return this;
			}

			public Builder Path (string path)
			{
				this.path = Encode (path, "/");
				return this;
			}

			// A null segment reads "null", as Java joins strings.
			public Builder AppendEncodedPath (string newSegment)
			{
				newSegment = newSegment ?? "null";
				if (string.IsNullOrEmpty (path))
					path = "/" + newSegment;
				else
					path = path.TrimEnd ('/') + "/" + newSegment;
				return this;
			}

			public Builder AppendQueryParameter (string key, string value)
			{
				string pair = Encode (key, null) + "=" + Encode (value, null);
				query = query == null ? pair : query + "&" + pair;
				return this;
			}

			public Uri Build ()
			{
				var sb = new StringBuilder ();
				if (scheme != null)
					sb.Append (scheme).Append (':');
				if (authority != null)
					sb.Append ("//").Append (authority);
				if (path != null)
					sb.Append (authority != null && path.Length > 0 && path [0] != '/' ? "/" : "").Append (path);
				if (query != null)
					sb.Append ('?').Append (query);
				if (fragment != null)
					sb.Append ('#').Append (fragment);
				return new StringUri (sb.ToString ());
			}
		}
	}
}
