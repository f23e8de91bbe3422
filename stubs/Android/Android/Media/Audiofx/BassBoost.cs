// Stand-in of the Android platform: android.media.audiofx.BassBoost; it keeps its strength.
using Android.Runtime;

namespace Android.Media.Audiofx {

	[Register ("android/media/audiofx/BassBoost", DoNotGenerateAcw=true)]
	public class BassBoost : AudioEffect {

		public BassBoost (int priority, int audioSession)
			: base (priority, audioSession)
		{
		}

		public virtual bool StrengthSupported {
			get { return true; }
		}

		public virtual short RoundedStrength { get; private set; }

		// Strength runs from 0 to 1000.
		public virtual void SetStrength (short strength)
		{
			if (strength < 0 || strength > 1000)
				throw new Java.Lang.IllegalArgumentException ("bad strength " + strength);
			RoundedStrength = strength;
		}
	}
}
