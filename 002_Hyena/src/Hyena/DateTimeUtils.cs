namespace Hyena
{
	public static class DateTimeUtils
	{
		/// <summary>
		/// 60,000 ms per minute; an hour is 3,600,000 ms.
		/// </summary>
		public const int MILLIS_PER_MINUTE = 60 * 1000;
		public const int MILLIS_PER_HOUR = 60 * MILLIS_PER_MINUTE;
	}
}
