/*
 * A marker attribute for methods only; it carries no data.
 */
using System;
namespace Syroza.Selbevio.Data
{
	[AttributeUsage (AttributeTargets.Method)]
	public class ConsoleClientCommand : Attribute
	{
		public ConsoleClientCommand ()
		{
		}
	}
}
