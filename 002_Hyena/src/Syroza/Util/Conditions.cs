/*
 * Guard helpers that throw the matching ArgumentException type when a check fails and return
 * quietly otherwise.
 */
using System;

namespace Syroza.Util
{
	/// <summary>
	/// Argument checks that throw on failure.
	/// </summary>
	public static class Conditions
	{
		/// <summary>
		/// Returns the value so a caller can check and assign in one expression.
		/// </summary>
		public static T CheckNotNull<T> (T value, string paramName = null)
		{
			if (value == null) {
				throw new ArgumentNullException (paramName);
			}
			return value;
		}

		public static void Check (bool condition, string message, params object [] args)
		{
			if (!condition) {
				// String.Format runs only when args are given, so a message with literal braces
				// and no args is used as is.
				throw new ArgumentException (args.Length > 0 ? String.Format (message, args) : message);
			}
		}

		public static void CheckGreaterOrEqual<T> (T value, T min, string paramName) where T : IComparable<T>
		{
			if (value.CompareTo (min) < 0) {
				throw new ArgumentOutOfRangeException (paramName, value, String.Format ("must be at least {0}", min));
			}
		}

		public static void CheckGreater<T> (T value, T min, string paramName) where T : IComparable<T>
		{
			// Unlike CheckGreaterOrEqual, a value equal to min fails: 0 against 0 compares to 0,
			// which is <= 0.
			if (value.CompareTo (min) <= 0) {
				throw new ArgumentOutOfRangeException (paramName, value, String.Format ("must be greater than {0}", min));
			}
		}
	}
}
