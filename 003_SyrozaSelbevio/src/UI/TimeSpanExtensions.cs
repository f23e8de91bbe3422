using System;

namespace Syroza.Selbevio.UI
{
	public static class TimeSpanExtensions
	{
		/// <summary>
		/// Player clock text: "m:ss", or "h:mm:ss" from one hour on; remaining time gets a leading
		/// minus, e.g. "-3:05".
		/// </summary>
		public static string ToPlayerString (this TimeSpan time, bool remaining)
		{
			var text = time.TotalHours >= 1 ? time.ToString (@"h\:mm\:ss") : time.ToString (@"m\:ss");
			return remaining ? "-" + text : text;
		}
	}
}
