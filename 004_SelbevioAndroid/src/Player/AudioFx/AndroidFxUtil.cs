/*
 * Translates between the app's AudioFxType values and Android's AudioEffect type UUIDs in both
 * directions, for bass boost, environmental reverb, equalizer, preset reverb and virtualizer.
 * Kinds outside these five are logged at info level instead of causing an exception.
 */
using System;

using Android.Content;
using Android.Media.Audiofx;
using Java.Util;

using Syroza.Selbevio.Player.AudioFx;

namespace Selbevio.Android.Player.AudioFx
{
	public class AndroidFxUtil
	{
		private static string TAG = "AndroidFxUtil";

		public AndroidFxUtil ()
		{
		}

		/// <summary>
		/// Any other type, such as Visualizer or None, is logged and gives null.
		/// </summary>
		public static UUID GetUUIDForAudioFxType(AudioFxType type) {
			switch(type) {
			case AudioFxType.BassBoost:
				return global::Android.Media.Audiofx.AudioEffect.EffectTypeBassBoost;
			case AudioFxType.EnvReverb:
				return global::Android.Media.Audiofx.AudioEffect.EffectTypeEnvReverb;
			case AudioFxType.Equalizer:
				return global::Android.Media.Audiofx.AudioEffect.EffectTypeEqualizer;
			case AudioFxType.PresetReverb:
				return global::Android.Media.Audiofx.AudioEffect.EffectTypePresetReverb;
			case AudioFxType.Virtualizer:
				return global::Android.Media.Audiofx.AudioEffect.EffectTypeVirtualizer;
			default:
				Hyena.Log.Info(TAG, "Unsupported audio effect: {0}", new object [] {type});
				break;
			}
			return null;
		}

		/// <summary>
		/// Compares the UUID against each Android constant in turn with Equals. An unmatched UUID
		/// gives AudioFxType.None, which AudioFxManager's constructor uses to leave device effects
		/// out of its supported list.
		/// </summary>
		public static AudioFxType GetAudioFxTypeForUUID(UUID id) {
			var type = AudioFxType.None;
			if (id.Equals(global::Android.Media.Audiofx.AudioEffect.EffectTypeBassBoost)) {
				type = AudioFxType.BassBoost;
			} else if (id.Equals(global::Android.Media.Audiofx.AudioEffect.EffectTypeEnvReverb)) {
				type = AudioFxType.EnvReverb;
			} else if (id.Equals(global::Android.Media.Audiofx.AudioEffect.EffectTypeEqualizer)) {
				type = AudioFxType.Equalizer;
			} else if (id.Equals(global::Android.Media.Audiofx.AudioEffect.EffectTypePresetReverb)) {
				type = AudioFxType.PresetReverb;
			} else if (id.Equals(global::Android.Media.Audiofx.AudioEffect.EffectTypeVirtualizer)) {
				type = AudioFxType.Virtualizer;
			} else {
				Hyena.Log.Info (TAG, "Unsupported audio effect UUID: {0}", new object [] {id});
			}

			return type;
		}
	}
}
