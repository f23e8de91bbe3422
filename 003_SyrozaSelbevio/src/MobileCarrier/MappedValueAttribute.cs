using System;
using System.Reflection;

namespace Syroza.Selbevio.MobileCarrier
{
	/// <summary>
	/// The value an enum member maps to (a carrier's text name); read with ToMappedValue.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field)]
	public sealed class MappedValueAttribute : Attribute
	{
		public MappedValueAttribute (object value)
		{
			Value = value;
		}

		public object Value { get; private set; }
	}

	public static class MappedValueExtensions
	{
		/// <summary>
		/// The member's MappedValue, or null when it has none.
		/// </summary>
		public static object ToMappedValue (this Enum value)
		{
			var field = value.GetType ().GetField (value.ToString ());
			var attr = field == null ? null : field.GetCustomAttribute<MappedValueAttribute> ();
			return attr == null ? null : attr.Value;
		}
	}
}
