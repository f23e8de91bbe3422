/*
 * Pairs a type code with an ObjectKey, so a lookup matches only when both parts agree.
 */
using System;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// An object key together with its service type code; two are equal when both parts are.
	/// </summary>
	public struct TypedObjectKey : IEquatable<TypedObjectKey>
	{
		public ObjectType Type { get; set; }
		public ObjectKey Key { get; set; }

		public bool Equals (TypedObjectKey other)
		{
			// Key == applies ObjectKey's rule, so a null and an empty key of the same Type are
			// equal.
			return Type == other.Type && Key == other.Key;
		}

		public override bool Equals (object obj)
		{
			return obj is TypedObjectKey && Equals ((TypedObjectKey)obj);
		}

		public override int GetHashCode ()
		{
			// Equal Types give equal text and hash alike; an empty Key contributes 0.
			return Type.ToString ().GetHashCode () ^ Key.GetHashCode ();
		}

		public static bool operator == (TypedObjectKey a, TypedObjectKey b)
		{
			return a.Equals (b);
		}

		public static bool operator != (TypedObjectKey a, TypedObjectKey b)
		{
			return !a.Equals (b);
		}

		public static implicit operator ObjectKey (TypedObjectKey typedKey)
		{
			// Drops Type, so two keys that differ only in Type convert to equal ObjectKeys.
			return typedKey.Key;
		}

		public override string ToString ()
		{
			return Type + ":" + Key;
		}
	}
}
