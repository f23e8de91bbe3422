using System;
using System.Globalization;

namespace Hyena
{
	/// <summary>
	/// Unix time conversions (UTC) and the date text used in JSON.
	/// </summary>
	public static class DateTimeExtensions
	{
		static readonly DateTime epoch = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static long ToSecondsSinceEpoch (this DateTime dateTime)
		{
			return (long)(dateTime.ToUniversalTime () - epoch).TotalSeconds;
		}

		public static long ToMillisecondsSinceEpoch (this DateTime dateTime)
		{
			return (long)(dateTime.ToUniversalTime () - epoch).TotalMilliseconds;
		}

		public static DateTime FromSecondsSinceEpoch (this long seconds)
		{
			return epoch.AddSeconds (seconds);
		}

		/// <summary>
		/// ISO 8601 in UTC, e.g. "2015-03-01T12:30:00Z"; JsonObject.GetDateTime reads it back.
		/// </summary>
		public static string StringForJsonSerialization (this DateTime dateTime)
		{
			return dateTime.ToUniversalTime ().ToString ("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}
	}
}
