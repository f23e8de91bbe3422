using System;
using System.Reflection;

namespace Syroza.Selbevio.Util
{
	/// <summary>
	/// Maps enum members to and from the text of their StringValue attribute.
	/// </summary>
	public static class StringEnum
	{
		/// <summary>
		/// The member's StringValue text, or its name when it has none.
		/// </summary>
		public static string GetStringValue (Enum value)
		{
			var field = value.GetType ().GetField (value.ToString ());
			var attr = field == null ? null : field.GetCustomAttribute<StringValueAttribute> ();
			return attr == null ? value.ToString () : attr.Value;
		}

		/// <summary>
		/// Finds the member whose StringValue text matches (ignoring case); result stays default when none does.
		/// </summary>
		public static bool TryParse<T> (string value, out T result) where T : struct, Enum
		{
			result = default (T);
			if (value == null) {
				return false;
			}
			foreach (var field in typeof (T).GetFields (BindingFlags.Public | BindingFlags.Static)) {
				var attr = field.GetCustomAttribute<StringValueAttribute> ();
				if (attr != null && string.Equals (attr.Value, value, StringComparison.OrdinalIgnoreCase)) {
					result = (T)field.GetValue (null);
					return true;
				}
			}
			return false;
		}
	}
}
