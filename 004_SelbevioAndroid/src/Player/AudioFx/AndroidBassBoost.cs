/*
 * Wraps the platform bass boost effect for one audio session and priority, and shares it with the
 * base class so the inherited Enabled property acts on the same object. If construction throws,
 * both references stay null. Every member then logs and returns a neutral result: strength 0, not
 * supported, or no change.
 */
using System;
using Android.Media.Audiofx;
using Syroza.Selbevio.Player.AudioFx;

namespace Selbevio.Android.Player.AudioFx
{
	public class AndroidBassBoost : AndroidEffect, IBassBoost
	{
		// Class constants
		private const string TAG = "AndroidBassBoost";

		// Instance variables
		private BassBoost bass_boost = null;

		public AndroidBassBoost (int priority, int audioSessionId)
			: base()
		{
			try
			{
				bass_boost = new BassBoost(priority, audioSessionId);
				audio_effect = bass_boost;
			}
			catch(Java.Lang.Exception ex)
			{
				Hyena.Log.Error(TAG, "Unable to instatiate android bass boost, exception caught: {0}", ex.ToString());
				// Clears the base field along with the local one, so the inherited Enabled
				// accessor also sees that there is no effect.
				bass_boost = (BassBoost)(audio_effect = null);
			}
		}

		public short RoundedStrength 
		{
			get
			{
				// Stays 0 when the effect is missing or when the platform read throws.
				short strength = 0;

				try
				{
					if (bass_boost != null)
					{
						strength = bass_boost.RoundedStrength;
					}
					else
					{
						Hyena.Log.Error(TAG, "Android bass boost is null, unable to get rounded strength");
					}
				}
				catch(Java.Lang.Exception ex)
				{
					Hyena.Log.Error(TAG, "Unable to get bass boost strength, exception caught: {0}", ex.ToString());
				}

				return strength;
			}
		}

		public bool StrengthSupported 
		{
			get
			{
				bool supported = false;

				// This accessor has no try block, unlike the other two members, so a Java
				// exception from the platform query reaches the caller.
				if (bass_boost != null)
				{
					supported = bass_boost.StrengthSupported;
				}
				else
				{
					Hyena.Log.Error(TAG, "Android bass boost is null, unable to query if strength is supported");
				}

				return supported;
			}
		}

		public void SetStrength (short strength)
		{
			try
			{
				if (bass_boost != null)
				{
					// The value goes straight to the platform call, with no range check here.
					bass_boost.SetStrength(strength);
				}
				else
				{
					Hyena.Log.Error(TAG, "Android bass boost is null, unable to set bass boost strength");
				}
			}
			catch(Java.Lang.Exception ex)
			{
				Hyena.Log.Error(TAG, "Unable to set bass boost strength, exception caught: {0}", ex.ToString());
			}
		}
	}
}
