/*
 * Declares the effect types and the interfaces audio effects implement. Every effect exposes
 * Enabled through IAudioEffect. ISelbevioEffect adds a type tag, an Apply step that takes a player
 * and a key-value parameter array, and capability lookup by string key.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.Player.AudioFx {
	public enum AudioFxType
	{
		None,
		BassBoost,
		EnvReverb,
		Equalizer,
		PresetReverb,
		Virtualizer,
		Visualizer
	}

	public interface IAudioEffect
	{
		bool Enabled { get; set; }
	}

	public interface ISelbevioEffect : IAudioEffect
	{
		AudioFxType Type { get; }
		/// <summary>
		/// Parameter values are typed object, so a receiver must cast each value to the type it
		/// expects.
		/// </summary>
		void Apply(IAudioPlayer player, KeyValuePair<string, object>[] parameters);
		KeyValuePair<string, object>[] GetCapabilities();
		object GetCapability(string key);
	}

	/// <summary>
	/// IBassBoost and IVirtualizer declare identical members but are unrelated types, so one cannot
	/// stand in for the other.
	/// </summary>
	public interface IBassBoost : IAudioEffect
	{
		short RoundedStrength { get; }
		bool StrengthSupported { get; }
		void SetStrength(short strength);
	}

	public interface IEqualizer : IAudioEffect
	{
		short GetBand(int frequency);
		int[] GetBandFreqRange(short band);
		short GetBandLevel(short band);
		short[] GetBandLevelRange();
		int GetCenterFreq(short band);
		short CurrentPreset { get; }
		short NumberOfBands { get; }
		short NumberOfPresets { get; }
		string GetPresetName(short preset);
		void SetBandLevel(short band, short level);
		void UsePreset(short preset);
	}

	public interface IVirtualizer : IAudioEffect
	{
		short RoundedStrength { get; }
		bool StrengthSupported { get; }
		void SetStrength(short strength);
	}

	
}
