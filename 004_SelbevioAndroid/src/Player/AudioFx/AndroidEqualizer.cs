/*
 * Wraps the platform equalizer for one audio session. The constructor creates it and shares it
 * with the base class, so Enabled controls the same object. Each query or setter first passes
 * through IsAvailable and then forwards its arguments unchanged to the platform object. Array
 * results come back empty rather than null when the equalizer is missing, so callers can loop over
 * them without a null check.
 */
using System;
using Android.Media.Audiofx;
using Syroza.Selbevio.Player.AudioFx;

namespace Selbevio.Android.Player.AudioFx
{
	/// <summary>
	/// Equalizer wrapper. When the platform object is unavailable, its members log and return
	/// default values.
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
				// other member of this class logs and returns a default on a null equalizer.
				equalizer = (Equalizer)(audio_effect = null);
			}
		}

		/// <summary>
		/// Logs the name of the calling member, so each ignored call shows up in the log with where
		/// it came from.
		/// </summary>
		private bool IsAvailable (string member)
		{
			if (equalizer != null)
				return true;
			Hyena.Log.Error(TAG, "Android equalizer unavailable, ignoring call to {0}", member);
			return false;
		}

		public short CurrentPreset 
		{
			get
			{
				if (!IsAvailable ("CurrentPreset")) return 0;
				return equalizer.CurrentPreset;
			}
		}
		public short NumberOfBands 
		{
			get
			{
				if (!IsAvailable ("NumberOfBands")) return 0;
				return equalizer.NumberOfBands;
			}
		}
		public short NumberOfPresets 
		{
			get
			{
				if (!IsAvailable ("NumberOfPresets")) return 0;
				return equalizer.NumberOfPresets;
			}
		}

		/// <summary>
		/// The frequency is passed through as given, and the platform maps it to the band that
		/// contains it.
		/// </summary>
		public short GetBand (int frequency)
		{
			if (!IsAvailable ("GetBand")) return 0;
			return equalizer.GetBand (frequency);
		}

		/// <summary>
		/// An empty array when the equalizer is missing; otherwise the platform result, which holds
		/// the lower and upper bounds of the band.
		/// </summary>
		public int[] GetBandFreqRange (short band)
		{
			if (!IsAvailable ("GetBandFreqRange")) return new int[0];
			return equalizer.GetBandFreqRange (band);
		}

		public short GetBandLevel (short band)
		{
			if (!IsAvailable ("GetBandLevel")) return 0;
			return equalizer.GetBandLevel (band);
		}

		/// <summary>
		/// The platform result holds the minimum and maximum level a band accepts, which
		/// SetBandLevel values should stay within.
		/// </summary>
		public short[] GetBandLevelRange ()
		{
			if (!IsAvailable ("GetBandLevelRange")) return new short[0];
			return equalizer.GetBandLevelRange ();
		}

		public int GetCenterFreq (short band)
		{
			if (!IsAvailable ("GetCenterFreq")) return 0;
			return equalizer.GetCenterFreq (band);
		}

		public string GetPresetName (short preset)
		{
			if (!IsAvailable ("GetPresetName")) return String.Empty;
			return equalizer.GetPresetName (preset);
		}

		/// <summary>
		/// Band and level are forwarded with no range check here.
		/// </summary>
		public void SetBandLevel (short band, short level)
		{
			if (!IsAvailable ("SetBandLevel")) return;
			equalizer.SetBandLevel (band, level);
		}

		/// <summary>
		/// The preset index goes straight to the platform call; without an equalizer the call
		/// returns quietly.
		/// </summary>
		public void UsePreset (short preset)
		{
			if (!IsAvailable ("UsePreset")) return;
			equalizer.UsePreset (preset);
		}
	}
}
