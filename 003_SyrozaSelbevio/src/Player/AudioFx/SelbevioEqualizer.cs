/*
 * Adapts a platform equalizer to the effect interface. Apply walks the parameters in order.
 * GetCapability builds each answer freshly from the platform object, either a JSON array or a
 * plain int, and GetCapabilities collects every known key into one array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Hyena.Json;

namespace Syroza.Selbevio.Player.AudioFx {
	/// <summary>
	/// Wraps a platform equalizer. "UsePreset" and "BandLevels" are applied, in the order given;
	/// "PresetsNames", "CenterFreqs" and "LevelRange" are read-only. Arrays are JSON arrays.
	/// </summary>
	public class SelbevioEqualizer : ISelbevioEffect
	{
		/// <summary>
		/// Sets the order of the pairs GetCapabilities returns. A key missing here is never
		/// reported there, though GetCapability still answers it.
		/// </summary>
		static readonly string [] capability_keys = { "PresetsNames", "UsePreset", "CenterFreqs", "LevelRange", "BandLevels" };

		IEqualizer equalizer;

		public SelbevioEqualizer (IEqualizer equalizer)
		{
			this.equalizer = equalizer;
		}

		public AudioFxType Type {
			get { return AudioFxType.Equalizer; }
		}

		public bool Enabled {
			get { return equalizer.Enabled; }
			set { equalizer.Enabled = value; }
		}

		public void Apply (IAudioPlayer player, KeyValuePair<string, object>[] parameters)
		{
			foreach (var parameter in parameters) {
				// Because parameters run in order, sending UsePreset before BandLevels lets the
				// band levels override the preset, while the reverse order leaves the preset's
				// levels.
				if (parameter.Key == "UsePreset") {
					equalizer.UsePreset (Convert.ToInt16 (parameter.Value));
				} else if (parameter.Key == "BandLevels") {
					// Array position is the band index. For example, [300, -200] sets band 0 to
					// 300 and band 1 to -200.
					short band = 0;
					foreach (object level in (IEnumerable)parameter.Value) {
						equalizer.SetBandLevel (band++, Convert.ToInt16 (level));
					}
				}
			}
		}

		public KeyValuePair<string, object>[] GetCapabilities ()
		{
			var capabilities = new List<KeyValuePair<string, object>> ();
			foreach (var key in capability_keys) {
				capabilities.Add (new KeyValuePair<string, object> (key, GetCapability (key)));
			}
			return capabilities.ToArray ();
		}

		public object GetCapability (string key)
		{
			// A fresh array per call, so callers never share one. The UsePreset case ignores it
			// and returns an int.
			var values = new JsonArray ();
			switch (key) {
			case "PresetsNames":
				for (short i = 0; i < equalizer.NumberOfPresets; i++) {
					values.Add (equalizer.GetPresetName (i));
				}
				return values;
			case "UsePreset":
				return (int)equalizer.CurrentPreset;
			case "CenterFreqs":
				for (short i = 0; i < equalizer.NumberOfBands; i++) {
					values.Add (equalizer.GetCenterFreq (i));
				}
				return values;
			case "LevelRange":
				// Each value the platform gives for the range, in its order, widened to int for
				// JSON.
				foreach (short level in equalizer.GetBandLevelRange ()) {
					values.Add ((int)level);
				}
				return values;
			case "BandLevels":
				for (short i = 0; i < equalizer.NumberOfBands; i++) {
					values.Add ((int)equalizer.GetBandLevel (i));
				}
				return values;
			}
			// An unknown key yields null, and GetCapabilities never asks for one.
			return null;
		}
	}
}
