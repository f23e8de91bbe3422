// Stand-in of the Android platform: java.util.UUID, a 128-bit identifier compared by value.
using System;
using Android.Runtime;

namespace Java.Util {

	[Register ("java/util/UUID", DoNotGenerateAcw=true)]
	public sealed class UUID : Java.Lang.Object {

		readonly Guid value;

		UUID (Guid value)
		{
			this.value = value;
		}

		/// <summary>
		/// Bad text throws FormatException here, not Java's IllegalArgumentException.
		/// </summary>
		public static UUID FromString (string name)
		{
			return new UUID (Guid.Parse (name));
		}

		public override bool Equals (object obj)
		{
			var other = obj as UUID;
			return other != null && other.value == value;
		}

		public override int GetHashCode ()
		{
			return value.GetHashCode ();
		}

		public override string ToString ()
		{
			return value.ToString ("D");
		}
	}
}
