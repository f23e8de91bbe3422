using System;

namespace Syroza.Selbevio.Util
{
	/// <summary>
	/// The text an enum member stands for (server names, event names); read through StringEnum.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field)]
	public sealed class StringValueAttribute : Attribute
	{
		public StringValueAttribute (string value)
		{
			Value = value;
		}

		public string Value { get; private set; }
	}
}
