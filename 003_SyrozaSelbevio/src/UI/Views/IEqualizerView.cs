/*
 * Declares an equalizer view. User preset picks, enable toggles and band moves arrive as events.
 * Band count, levels, range, center frequencies and preset names are pushed in through setters.
 */
using System;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.UI.Views
{
	public interface IEqualizerView : IView
	{
		/// <summary>
		/// Set-only, so visibility can be changed but never read back.
		/// </summary>
		bool EqualizerVisible { set; }
		int[] BandLevels { get; }
		bool Enabled { get; set; }
		int SelectedPreset { get; }

		event EventHandler<PresetSelectedArgs> PresetSelected;
		event EventHandler<EqualizerEnabledArgs> EnabledActivated;
		event EventHandler<BandLevelChangedArgs> BandLevelsChanged;

		void LoadPresetNames(string[] presetNames);

		void SetPreset(int position);
		void SetPresetEnabled(bool enabled);

		void SetNumberOfBands(int bandCount);
		void SetBandLevel(int idx, int level);
		void SetBandsEnabled(bool enabled);
		void SetLevelRange(int min, int max);
		void SetCenterFreqs(int[] freqs);

		void CreateEqualizer(bool enabled = true);
	}
}
