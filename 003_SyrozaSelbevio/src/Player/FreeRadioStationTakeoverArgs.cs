/*
 * Event data for FreeRadioStationTakeover, with source key and type strings.
 */
using System;

namespace Syroza.Selbevio.Player
{
	public class FreeRadioStationTakeoverArgs : EventArgs
	{
		public string SourceKey;
		public string SourceType;
	}
}
