using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Hyena.Json
{
	/// <summary>
	/// Writes objects, dictionaries, lists and primitive values as JSON text. A level above zero
	/// indents nested values by that many spaces per level. Values of any other type are written
	/// as their string.
	/// </summary>
	public static class Serializer
	{
		/// <summary>
		/// level is the number of spaces per nesting level, and 0 gives compact output. With level
		/// 2, a value at depth 2 is indented by 4 spaces.
		/// </summary>
		public static string Serialize (object value, int level = 0)
		{
			var builder = new StringBuilder ();
			Write (builder, value, level, 0);
			return builder.ToString ();
		}

		static void NewLine (StringBuilder builder, int level, int depth)
		{
			if (level > 0) {
				builder.Append ('\n').Append (' ', level * depth);
			}
		}

		static void Write (StringBuilder builder, object value, int level, int depth)
		{
			if (value == null) {
				builder.Append ("null");
			} else if (value is string) {
				WriteString (builder, (string)value);
			} else if (value is bool) {
				builder.Append ((bool)value ? "true" : "false");
			} else if (value is double || value is float) {
				// "R" keeps doubles round-trippable, and the invariant culture keeps '.' as the
				// decimal point.
				builder.Append (Convert.ToDouble (value).ToString ("R", CultureInfo.InvariantCulture));
			} else if (value is Enum) {
				// Enums are written as their numeric value.
				builder.Append (Convert.ToInt64 (value).ToString (CultureInfo.InvariantCulture));
			} else if (value is IConvertible && !(value is char) && !(value is DateTime) &&
				((IConvertible)value).GetTypeCode () >= TypeCode.SByte && ((IConvertible)value).GetTypeCode () <= TypeCode.Decimal) {
				// Integer types and decimal, in invariant form.
				builder.Append (Convert.ToString (value, CultureInfo.InvariantCulture));
			} else if (value is DateTime) {
				WriteString (builder, ((DateTime)value).StringForJsonSerialization ());
			} else if (value is IDictionary) {
				var dictionary = (IDictionary)value;
				builder.Append ('{');
				bool first = true;
				foreach (DictionaryEntry entry in dictionary) {
					if (!first) {
						builder.Append (',');
					}
					first = false;
					NewLine (builder, level, depth + 1);
					// Keys go through invariant Convert.ToString, so non-string keys become JSON
					// strings.
					WriteString (builder, Convert.ToString (entry.Key, CultureInfo.InvariantCulture));
					builder.Append (level > 0 ? ": " : ":");
					Write (builder, entry.Value, level, depth + 1);
				}
				// An empty collection stays "{}" or "[]" with no line break inside.
				if (!first) {
					NewLine (builder, level, depth);
				}
				builder.Append ('}');
			} else if (value is IEnumerable) {
				builder.Append ('[');
				bool first = true;
				foreach (var item in (IEnumerable)value) {
					if (!first) {
						builder.Append (',');
					}
					first = false;
					NewLine (builder, level, depth + 1);
					Write (builder, item, level, depth + 1);
				}
				if (!first) {
					NewLine (builder, level, depth);
				}
				builder.Append (']');
			} else {
				// Any other object is written as its ToString, quoted.
				WriteString (builder, value.ToString ());
			}
		}

		static void WriteString (StringBuilder builder, string value)
		{
			builder.Append ('"');
			foreach (char c in value) {
				switch (c) {
				case '"': builder.Append ("\\\""); break;
				case '\\': builder.Append ("\\\\"); break;
				case '\b': builder.Append ("\\b"); break;
				case '\f': builder.Append ("\\f"); break;
				case '\n': builder.Append ("\\n"); break;
				case '\r': builder.Append ("\\r"); break;
				case '\t': builder.Append ("\\t"); break;
				default:
					if (c < ' ') {
						builder.AppendFormat ("\\u{0:x4}", (int)c);
					} else {
						builder.Append (c);
					}
					break;
				}
			}
			builder.Append ('"');
		}
	}
}
