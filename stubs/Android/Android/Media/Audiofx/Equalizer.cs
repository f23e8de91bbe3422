// Stand-in of the Android platform: android.media.audiofx.Equalizer. It has the five bands and
// the preset names of the platform's own equalizer and keeps the levels set; frequencies are in
// milliHertz and levels in milliBels, as on a device. A preset sets no band levels here.
using Android.Runtime;

namespace Android.Media.Audiofx {

	[Register ("android/media/audiofx/Equalizer", DoNotGenerateAcw=true)]
	public class Equalizer : AudioEffect {

		static readonly int [] center_freqs = { 60000, 230000, 910000, 3600000, 14000000 };
		static readonly int [] band_tops = { 120000, 460000, 1800000, 7000000, 20000000 };
		static readonly string [] presets = { "Normal", "Classical", "Dance", "Flat", "Folk", "Heavy Metal", "Hip Hop", "Jazz", "Pop", "Rock" };
		const short MinLevel = -1500;
		const short MaxLevel = 1500;

		readonly short [] levels = new short [center_freqs.Length];

		public Equalizer (int priority, int audioSession)
			: base (priority, audioSession)
		{
		}

		public virtual short NumberOfBands {
			get { return (short) center_freqs.Length; }
		}

		public virtual short NumberOfPresets {
			get { return (short) presets.Length; }
		}

		// -1 once a band level is set by hand.
		public virtual short CurrentPreset { get; private set; }

		// The band whose range holds the frequency, or -1.
		public virtual short GetBand (int frequency)
		{
			if (frequency < 30000)
				return -1;
			for (short b = 0; b < band_tops.Length; b++)
				if (frequency <= band_tops [b])
					return b;
			return -1;
		}

		public virtual int [] GetBandFreqRange (short band)
		{
			return new [] { band == 0 ? 30000 : band_tops [band - 1] + 1, band_tops [band] };
		}

		public virtual int GetCenterFreq (short band)
		{
			return center_freqs [band];
		}

		public virtual short [] GetBandLevelRange ()
		{
			return new [] { MinLevel, MaxLevel };
		}

		public virtual short GetBandLevel (short band)
		{
			return levels [band];
		}

		public virtual void SetBandLevel (short band, short level)
		{
			if (level < MinLevel || level > MaxLevel)
				throw new Java.Lang.IllegalArgumentException ("bad level " + level);
			levels [band] = level;
			CurrentPreset = -1;
		}

		public virtual string GetPresetName (short preset)
		{
			return preset >= 0 && preset < presets.Length ? presets [preset] : "";
		}

		public virtual void UsePreset (short preset)
		{
			if (preset < 0 || preset >= presets.Length)
				throw new Java.Lang.IllegalArgumentException ("bad preset " + preset);
			CurrentPreset = preset;
		}
	}
}
