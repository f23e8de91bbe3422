/*
 * Wraps the platform virtualizer for one audio session and priority, and stores it in the base
 * field as well so Enabled toggles it. When construction throws, both references are left null.
 * Strength reads then return 0, support reads return false, and strength writes are dropped, each
 * after a log entry.
 */
using System;
using Android.Media.Audiofx;
using Syroza.Selbevio.Player.AudioFx;

namespace Selbevio.Android.Player.AudioFx
{
	public class AndroidVirtualizer : AndroidEffect, IVirtualizer
	{
		// Class constants
		private const string TAG = "AndroidVirtualizer";

		// Instance variables
		private Virtualizer virtualizer = null;

		public AndroidVirtualizer (int priority, int audioSessionId)
			: base()
		{
			try
			{
				virtualizer = new Virtualizer(priority, audioSessionId);
				audio_effect = virtualizer;
			}
			catch(Java.Lang.Exception ex)
			{
				Hyena.Log.Error(TAG, "Unable to instatiate android virtualizer, exception caught: {0}", ex.ToString());
				// Nulling both fields together keeps the base class and this class in agreement
				// that no effect exists.
				virtualizer = (Virtualizer)(audio_effect = null);
			}
		}

		public short RoundedStrength 
		{
			get
			{
				// Returned as 0 when there is no virtualizer or when the platform read fails.
				short strength = 0;

				try
				{
					if (virtualizer != null)
					{
						strength = virtualizer.RoundedStrength;
					}
					else
					{
						Hyena.Log.Error(TAG, "Android virtualizer is null, unable to get rounded strength");
					}
				}
				catch(Java.Lang.Exception ex)
				{
					Hyena.Log.Error(TAG, "Unable to get virtualizer strength, exception caught: {0}", ex.ToString());
				}

				return strength;
			}
		}

		public bool StrengthSupported 
		{
			get
			{
				bool supported = false;

				// This check runs without a try block, so any Java exception from the query
				// reaches the caller, unlike the strength members.
				if (virtualizer != null)
				{
					supported = virtualizer.StrengthSupported;
				}
				else
				{
					Hyena.Log.Error(TAG, "Android virtualizer is null, unable to query if strength is supported");
				}

				return supported;
			}
		}

		public void SetStrength (short strength)
		{
			try
			{
				if (virtualizer != null)
				{
					// The strength is forwarded unchanged; a platform exception is only logged.
					virtualizer.SetStrength(strength);
				}
				else
				{
					Hyena.Log.Error(TAG, "Android virtualizer is null, unable to set virtualizer strength");
				}
			}
			catch(Java.Lang.Exception ex)
			{
				Hyena.Log.Error(TAG, "Unable to set virtualizer strength, exception caught: {0}", ex.ToString());
			}
		}
	}
}
