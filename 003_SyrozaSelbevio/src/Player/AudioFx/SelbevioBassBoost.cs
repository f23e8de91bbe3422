/*
 * Adapts a platform bass boost to the effect interface. Enabled reads and writes through to the
 * platform object, Apply writes strength, and the capability calls read the platform's rounded
 * strength back under the same key.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.Player.AudioFx {
	/// <summary>
	/// Wraps a platform bass boost. Its one setting is "RoundedStrength"; other keys are ignored.
	/// </summary>
	public class SelbevioBassBoost : ISelbevioEffect
	{
		IBassBoost bass_boost;

		public SelbevioBassBoost (IBassBoost bassBoost)
		{
			bass_boost = bassBoost;
		}

		public AudioFxType Type {
			get { return AudioFxType.BassBoost; }
		}

		public bool Enabled {
			get { return bass_boost.Enabled; }
			set { bass_boost.Enabled = value; }
		}

		public void Apply (IAudioPlayer player, KeyValuePair<string, object>[] parameters)
		{
			foreach (var parameter in parameters) {
				// On a device without strength support the key is skipped without error. A
				// repeated key is applied each time, so the last value wins. Convert.ToInt16
				// throws OverflowException outside -32768..32767.
				if (parameter.Key == "RoundedStrength" && bass_boost.StrengthSupported) {
					bass_boost.SetStrength (Convert.ToInt16 (parameter.Value));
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
				// Reported as an int, which Apply turns back into a short when the value is sent
				// again.
				return (int)bass_boost.RoundedStrength;
			}
			return null;
		}
	}
}
