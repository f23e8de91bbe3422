// Stand-in of the Android platform: android.media.audiofx.AudioEffect. An effect keeps its
// settings but changes no sound, as none is made here. The effects offered are the ones this
// stand-in has: Equalizer, BassBoost and Virtualizer.
using Android.Runtime;
using Java.Util;

namespace Android.Media.Audiofx {

	[Register ("android/media/audiofx/AudioEffect", DoNotGenerateAcw=true)]
	public class AudioEffect : Java.Lang.Object {

		// The type UUIDs of the platform's effects.
		public static UUID EffectTypeBassBoost { get; } = UUID.FromString ("0634f220-ddd4-11db-a0fc-0002a5d5c51b");
		public static UUID EffectTypeEnvReverb { get; } = UUID.FromString ("c2e5d5f0-94bd-4763-9cac-4e234d06839e");
		public static UUID EffectTypeEqualizer { get; } = UUID.FromString ("0bed4300-ddd6-11db-8f34-0002a5d5c51b");
		public static UUID EffectTypePresetReverb { get; } = UUID.FromString ("47382d60-ddd8-11db-bf3a-0002a5d5c51b");
		public static UUID EffectTypeVirtualizer { get; } = UUID.FromString ("37cc2c00-dddd-11db-8577-0002a5d5c51b");

		internal AudioEffect (int priority, int audioSession)
		{
			if (audioSession < 0)
				throw new Java.Lang.IllegalArgumentException ("invalid audio session " + audioSession);
		}

		public virtual bool Enabled { get; private set; }

		public static Descriptor [] QueryEffects ()
		{
			return new [] {
				new Descriptor (EffectTypeEqualizer),
				new Descriptor (EffectTypeBassBoost),
				new Descriptor (EffectTypeVirtualizer)
			};
		}

		public virtual AudioEffectStatus SetEnabled (bool enabled)
		{
			Enabled = enabled;
			return AudioEffectStatus.Success;
		}

		[Register ("android/media/audiofx/AudioEffect$Descriptor", DoNotGenerateAcw=true)]
		public class Descriptor : Java.Lang.Object {

			internal Descriptor (UUID type)
			{
				Type = type;
			}

			public UUID Type { get; set; }
		}
	}
}
