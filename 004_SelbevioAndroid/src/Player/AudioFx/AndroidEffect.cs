/*
 * Base for the audio effect wrappers. Each subclass constructs a platform effect and stores it in
 * the shared protected audio_effect field, and Enabled reads or toggles that object. A null field
 * means construction failed, and both accessors then log and leave things as they are.
 */
using System;
using Android.Media.Audiofx;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Player.AudioFx;

namespace Selbevio.Android.Player.AudioFx
{
	public class AndroidEffect : IAudioEffect
	{
		// Class constants
		private const string TAG = "AndroidEffect";

		// Instance variables
		protected AudioEffect audio_effect = null;

		public AndroidEffect ()
		{
		}
			
		public bool Enabled 
		{
			get
			{
				// Returns false when there is no effect or when the query throws, so callers see a
				// failed effect as disabled.
				bool enabled = false;

				try
				{
					if (audio_effect != null)
					{
						enabled = audio_effect.Enabled;
					}
					else
					{
						Hyena.Log.Error(TAG, "Android audio effect is null, unable to query if it's enabled");
					}
				}
				catch(Java.Lang.IllegalStateException ex)
				{
					// Only IllegalStateException is caught on read, while the setter below catches
					// any Java exception.
					Hyena.Log.Error(TAG, ex, "IllegalStateException caught while trying to query if android audio effect is enabled");
				}

				return enabled;
			}

			set
			{
				try
				{
					if (audio_effect != null)
					{
						// A failed toggle is only logged, so the effect keeps its previous state.
						audio_effect.SetEnabled(value);
					}
					else
					{
						Hyena.Log.Error(TAG, "Unable to enable/disable AndroidEffect, audio_effect is null");
					}
				}
				catch(Java.Lang.Exception ex)
				{
					Hyena.Log.Error(TAG, "Unable to enable android audio effect, exception caught: {0}", ex.ToString());
				}
			}
		}
	}
}
