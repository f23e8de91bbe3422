/*
 * Join returns null for a null sequence instead of throwing. FormatInvariant formats with the
 * invariant culture. IsNullOrWhiteSpace can be called on a null receiver because extension calls
 * are static.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Hyena
{
	public static class StringExtensions
	{
		/// <summary>
		/// Joins the items' strings; null items give null.
		/// </summary>
		public static string Join<T> (this IEnumerable<T> items, string separator)
		{
			return items == null ? null : String.Join (separator, items);
		}

		public static string FormatInvariant (this string format, params object [] args)
		{
			return String.Format (CultureInfo.InvariantCulture, format, args);
		}

		public static bool IsNullOrWhiteSpace (this string value)
		{
			return String.IsNullOrWhiteSpace (value);
		}
	}
}
