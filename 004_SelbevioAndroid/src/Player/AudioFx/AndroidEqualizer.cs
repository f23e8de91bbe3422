using System;
using Android.Media.Audiofx;
using Syroza.Selbevio.Player.AudioFx;

namespace Selbevio.Android.Player.AudioFx
{
	/// <summary>
	/// Equalizer wrapper. Beyond Enabled, its members call the platform object directly with no
	/// null check or catch.
	/// </summary>
	public class AndroidEqualizer : AndroidEffect, IEqualizer
	{
		// Class constants
		private const string TAG = "AndroidEqualizer";

		// Instance variables
		private Equalizer equalizer = null;

		public AndroidEqualizer (int priority, int audioSessionId)
			: base()
		{
			try
			{
				equalizer = new Equalizer(priority, audioSessionId);
				audio_effect  = equalizer;
			}
			catch(Java.Lang.Exception ex)
			{
				Hyena.Log.Error(TAG, "Unable to instatiate android equalizer, exception caught: {0}", ex.ToString());
				// Both references are nulled together on failure, so Enabled logs safely. Every
				// other member of this class will throw on a null equalizer.
				equalizer = (Equalizer)(audio_effect = null);
			}
		}

		public short CurrentPreset 
		{
			get
			{
				return equalizer.CurrentPreset;
			}
		}
		public short NumberOfBands 
		{
			get
			{
				return equalizer.NumberOfBands;
			}
		}
		public short NumberOfPresets 
		{
			get
			{
				return equalizer.NumberOfPresets;
			}
		}

		public short GetBand (int frequency)
		{
			return equalizer.GetBand (frequency);
		}

		public int[] GetBandFreqRange (short band)
		{
			return equalizer.GetBandFreqRange (band);
		}

		public short GetBandLevel (short band)
		{
			return equalizer.GetBandLevel (band);
		}

		public short[] GetBandLevelRange ()
		{
			return equalizer.GetBandLevelRange ();
		}

		public int GetCenterFreq (short band)
		{
			return equalizer.GetCenterFreq (band);
		}

		public string GetPresetName (short preset)
		{
			return equalizer.GetPresetName (preset);
		}

		public void SetBandLevel (short band, short level)
		{
			equalizer.SetBandLevel (band, level);
		}

		public void UsePreset (short preset)
		{
			equalizer.UsePreset (preset);
		}
	}
}
