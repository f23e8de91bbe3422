using System;
using System.Collections.Generic;
using System.Globalization;

namespace Hyena.Json
{
	/// <summary>
	/// A JSON object. ToString writes it back as JSON text. The typed getters convert numbers and
	/// date strings to the type asked for and give default(T) when a value is missing or does not
	/// fit.
	/// </summary>
	public class JsonObject : Dictionary<string, object>, IJsonCollection
	{
		public JsonObject ()
		{
		}

		public JsonObject (IDictionary<string, object> dictionary) : base (dictionary)
		{
		}

		public static JsonObject FromString (string json)
		{
			return Deserializer.Deserialize<JsonObject> (json);
		}

		public T GetValueOrDefault<T> (string key)
		{
			T value;
			return TryGetValue<T> (key, out value) ? value : default(T);
		}

		/// <summary>
		/// The first of the keys holding a value of type T wins; otherwise the fallback.
		/// </summary>
		public T GetValueOrFallback<T> (T fallback, params string [] keys)
		{
			foreach (var key in keys) {
				T value;
				if (TryGetValue<T> (key, out value)) {
					return value;
				}
			}
			return fallback;
		}

		public bool TryGetValue<T> (string key, out T value)
		{
			object raw;
			if (key != null && base.TryGetValue (key, out raw) && Convert<T> (raw, out value)) {
				return true;
			}
			value = default(T);
			return false;
		}

		public DateTime GetDateTime (string key)
		{
			return GetValueOrDefault<DateTime> (key);
		}

		internal static bool Convert<T> (object raw, out T value)
		{
			value = default(T);
			if (raw is T) {
				value = (T)raw;
				return true;
			} else if (raw == null) {
				// A null value counts as present only for callers asking for a plain object.
				return typeof (T) == typeof (object);
			}

			var type = Nullable.GetUnderlyingType (typeof (T)) ?? typeof (T);
			try {
				if (type == typeof (DateTime)) {
					if (raw is string) {
						value = (T)(object)DateTime.Parse ((string)raw, CultureInfo.InvariantCulture,
							DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
					} else if (IsNumber (raw)) {
						value = (T)(object)System.Convert.ToInt64 (raw, CultureInfo.InvariantCulture).FromSecondsSinceEpoch ();
					} else {
						return false;
					}
					return true;
				} else if (type == typeof (string)) {
					if (IsNumber (raw) || raw is bool) {
						value = (T)(object)System.Convert.ToString (raw, CultureInfo.InvariantCulture);
						return true;
					}
				} else if (type.IsEnum) {
					if (IsNumber (raw)) {
						value = (T)Enum.ToObject (type, raw);
						return true;
					}
				} else if (IsNumber (raw) && (type.IsPrimitive || type == typeof (decimal))) {
					value = (T)System.Convert.ChangeType (raw, type, CultureInfo.InvariantCulture);
					return true;
				}
			} catch (FormatException) {
			} catch (InvalidCastException) {
			} catch (OverflowException) {
			}
			return false;
		}

		static bool IsNumber (object raw)
		{
			return raw is int || raw is long || raw is double || raw is float || raw is decimal ||
				raw is short || raw is byte || raw is uint || raw is ulong;
		}

		public override string ToString ()
		{
			return Serializer.Serialize (this);
		}

		public void Dump ()
		{
			Dump (1);
		}

		public void Dump (int level)
		{
			Console.WriteLine (Serializer.Serialize (this, level));
		}
	}
}
