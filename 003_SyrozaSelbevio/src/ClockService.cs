/*
 * Reports the system clock's current UTC time through IClockService.
 */
using System;

namespace Syroza.Selbevio
{
	public class ClockService : IClockService
	{
		public DateTime UtcNow
		{
			get { return DateTime.UtcNow; }
		}
	}
}
