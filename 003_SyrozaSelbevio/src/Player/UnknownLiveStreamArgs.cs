/*
 * Event data for EncounteredUnknownLiveStreamState, wrapping the frontend's cached
 * UnknownStateInfo.
 */
using System;

namespace Syroza.Selbevio.Player
{
	public class UnknownLiveStreamArgs : EventArgs
	{
		public UnknownStateInfo	UnknownStateInfo;
	}
}
