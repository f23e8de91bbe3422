/*
 * Event data for SelbevioSelectStationTakeover, with source and station keys as strings.
 */
using System;

namespace Syroza.Selbevio.Player
{
	public class SelbevioSelectStationTakeoverArgs : EventArgs
	{
		public string SourceKey;
		public string StationKey;
	}
}
