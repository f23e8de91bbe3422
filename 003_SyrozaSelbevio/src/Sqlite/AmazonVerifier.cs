/*
 * Reports whether the Android manufacturer name equals "amazon", ignoring case.
 */
using System;

namespace Sqlite
{
	internal static class AmazonVerifier
	{
		public static bool IsAmazon {
			get { return Android.OS.Build.Manufacturer != null && Android.OS.Build.Manufacturer.ToLowerInvariant().Equals("amazon"); }
		}
	}
}
