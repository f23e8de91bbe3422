/*
 * Event arguments that carry one SelbevioAudioFocus value to event handlers.
 */
using System;

namespace Selbevio.Android.Player
{
	public class SelbevioAudioFocusEventArgs : EventArgs
	{
		public SelbevioAudioFocus Value { get; set; }
	}
}
