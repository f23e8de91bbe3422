/*
 * Adapts a platform virtualizer to the effect interface. Enabled passes straight through, Apply
 * sets strength when the device supports it, and the capability calls read the rounded strength
 * under the same single key.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.Player.AudioFx {
	/// <summary>
	/// Wraps a platform virtualizer. Its one setting is "RoundedStrength"; other keys are ignored.
	/// </summary>
	public class SelbevioVirtualizer : ISelbevioEffect
	{
		IVirtualizer virtualizer;

		public SelbevioVirtualizer (IVirtualizer virtualizer)
		{
			this.virtualizer = virtualizer;
		}

		public AudioFxType Type {
			get { return AudioFxType.Virtualizer; }
		}

		public bool Enabled {
			get { return virtualizer.Enabled; }
			set { virtualizer.Enabled = value; }
		}

		public void Apply (IAudioPlayer player, KeyValuePair<string, object>[] parameters)
		{
			foreach (var parameter in parameters) {
				// Devices without strength support skip the key quietly. Repeated keys apply in
				// order, so the last one wins. Values outside short range make Convert.ToInt16
				// throw OverflowException.
				if (parameter.Key == "RoundedStrength" && virtualizer.StrengthSupported) {
					virtualizer.SetStrength (Convert.ToInt16 (parameter.Value));
				}
			}
		}

		public KeyValuePair<string, object>[] GetCapabilities ()
		{
			return new [] { new KeyValuePair<string, object> ("RoundedStrength", GetCapability ("RoundedStrength")) };
		}

		public object GetCapability (string key)
		{
			if (key == "RoundedStrength") {
				// Widened to int so the reported value can go back through Apply unchanged.
				return (int)virtualizer.RoundedStrength;
			}
			return null;
		}
	}
}
