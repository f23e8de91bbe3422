/*
 * Event data for SkipCountChanged, holding the count from OnSkipCountChanged.
 */
using System;

namespace Syroza.Selbevio.Player
{
	public class SkipCountEventArgs : EventArgs
	{
		public int SkipCount;
	}
}
