/*
 * Value type for service keys that treats null and the empty string as the same key everywhere:
 * equality, hashing, ordering and the == and != operators. The implicit conversions let strings
 * and keys stand in for each other. Converting to string hands back the stored value, which may be
 * null, while ToString never returns null.
 */
using System;

namespace Syroza.Data
{
	/// <summary>
	/// Wraps a service key string such as "t123" (type prefix letters, then the id). Compared by
	/// value; the default instance holds null, which equals "" and Empty.
	/// </summary>
	public struct ObjectKey : IEquatable<ObjectKey>, IEquatable<string>, IComparable, IComparable<ObjectKey>
	{
		/// <summary>
		/// The "Various Artists" artist key.
		/// </summary>
		const string CompilationArtistKey = "r62";

		readonly string value;

		public static readonly ObjectKey Empty = new ObjectKey ();

		public ObjectKey (string key)
		{
			this.value = key;
		}

		public bool IsCompilationArtistKey {
			// Plain string comparison with a non-empty constant, so a null or empty key is never
			// the compilation artist.
			get { return value == CompilationArtistKey; }
		}

		static bool Equals (string a, string b)
		{
			// String.Equals settles the ordinary case; the second test makes a null and an empty
			// value equal too.
			return String.Equals (a, b) || (String.IsNullOrEmpty (a) && String.IsNullOrEmpty (b));
		}

		public override string ToString ()
		{
			return value ?? String.Empty;
		}

		public bool Equals (ObjectKey key)
		{
			return Equals (value, key.value);
		}

		public bool Equals (string key)
		{
			return Equals (value, key);
		}

		public override bool Equals (object obj)
		{
			if (obj is ObjectKey) {
				return Equals (value, ((ObjectKey)obj).value);
			} else if (obj is string) {
				return Equals (value, (string)obj);
			}
			return false;
		}

		public override int GetHashCode ()
		{
			// Null and empty both hash to 0, in line with Equals treating them as one key.
			return String.IsNullOrEmpty (value) ? 0 : value.GetHashCode ();
		}

		public int CompareTo (ObjectKey key)
		{
			// Ordinal comparison through ToString, so null sorts as "": the default key against ""
			// gives 0.
			return String.CompareOrdinal (ToString (), key.ToString ());
		}

		public int CompareTo (object obj)
		{
			if (obj is ObjectKey) {
				return CompareTo ((ObjectKey)obj);
			} else if (obj is string) {
				return String.CompareOrdinal (ToString (), (string)obj);
			}
			// Any other argument, null included, throws rather than being ordered.
			throw new ArgumentException ("Invalid CompareTo argument type");
		}

		public static bool operator == (ObjectKey a, ObjectKey b)
		{
			return Equals (a.value, b.value);
		}

		public static bool operator != (ObjectKey a, ObjectKey b)
		{
			return !Equals (a.value, b.value);
		}

		public static implicit operator string (ObjectKey key)
		{
			// Returns the raw field, so a default key converts to null, unlike ToString.
			return key.value;
		}

		public static implicit operator ObjectKey (string key)
		{
			return new ObjectKey (key);
		}
	}
}
