/*
 * Exposes effects held by the native audio library as IAudioEffect implementations. Each object
 * stores the effect handle returned by createAudioEffect, and every property or method calls
 * straight into libNativeAudio.so with that handle. NativeEffect supplies enabling; the bass
 * boost, equalizer and virtualizer subclasses add their own calls. Values are converted between
 * the interfaces' short/int types and the native unsigned types with checked Convert calls, which
 * throw OverflowException on out-of-range values.
 */
using System;
using System.Runtime.InteropServices;

using Android.Util;

using Hyena;

using Syroza.Selbevio.Player.AudioFx;

namespace Selbevio.Android.Player.AudioFx
{
	public class NativeEffect : IAudioEffect
	{
		[DllImport("libNativeAudio.so", EntryPoint = "isAudioEffectEnabled")] 
		static extern bool isAudioEffectEnabled(uint id);
		[DllImport("libNativeAudio.so", EntryPoint = "enableAudioEffect")] 
		static extern void enableAudioEffect(uint id, bool enabled);
		
		/// <summary>
		/// effectId is the handle from createAudioEffect; AudioFxManager only constructs these
		/// objects when that handle is above 0.
		/// </summary>
		public NativeEffect (uint effectId, uint audioSessionId)
		{
			this.ID = effectId;
			this.AudioSessionID = audioSessionId;
		}

		protected uint ID { get; private set; }

		protected uint AudioSessionID { get; private set; }

		/// <summary>
		/// Not cached on the managed side: each get asks the native library, and each set goes
		/// straight to it.
		/// </summary>
		public bool Enabled {
			get {
				return isAudioEffectEnabled (ID);
			}
			set {
				enableAudioEffect (ID, value);
			}
		}
	}

	public class NativeBassBoost : NativeEffect, IBassBoost
	{
		private static string TAG = "NativeBassBoost";

		[DllImport("libNativeAudio.so", EntryPoint = "fxBassSetStrength")] 
		static extern void fxBassSetStrength(uint id, UInt16 strength);
		[DllImport("libNativeAudio.so", EntryPoint = "fxBassGetRoundedStrength")] 
		static extern UInt16 fxBassGetRoundedStrength(uint id);
		[DllImport("libNativeAudio.so", EntryPoint = "fxBassIsStrengthSupported")] 
		static extern bool fxBassIsStrengthSupported(uint id);


		public NativeBassBoost (uint effectId, uint audioSessionId) : base(effectId, audioSessionId) { }

		/// <summary>
		/// The native unsigned value is converted with a checked Convert.ToInt16, so a value above
		/// 32767 throws OverflowException.
		/// </summary>
		public short RoundedStrength {
			get {
				return Convert.ToInt16 (fxBassGetRoundedStrength (ID));
			}
		}

		public bool StrengthSupported {
			get {
				return fxBassIsStrengthSupported(ID);
			}
		}

		/// <summary>
		/// A negative strength throws OverflowException in Convert.ToUInt16 before the native call
		/// is made.
		/// </summary>
		public void SetStrength (short strength)
		{
			fxBassSetStrength (ID, Convert.ToUInt16 (strength));
		}
	}

	public class NativeEqualizer : NativeEffect, IEqualizer
	{
		private static string TAG = "NativeEqualizer";

		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzGetNumBands")] 
		static extern UInt16 fxEqlzGetNumBands(uint id);

		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzGetMinBandLevel")] 
		static extern Int16 fxEqlzGetMinBandLevel(uint id);
		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzGetMaxBandLevel")] 
		static extern Int16 fxEqlzGetMaxBandLevel(uint id);

		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzSetBandLevel")] 
		static extern bool fxEqlzSetBandLevel(uint id, UInt16 band, Int16 level);
		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzGetBandLevel")] 
		static extern Int16 fxEqlzGetBandLevel(uint id, UInt16 band);

		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzGetMinBandFreq")] 
		static extern UInt32 fxEqlzGetMinBandFreq(uint id, UInt16 band);
		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzGetMaxBandFreq")] 
		static extern UInt32 fxEqlzGetMaxBandFreq(uint id, UInt16 band);
		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzGetCenterBandFreq")] 
		static extern UInt32 fxEqlzGetCenterBandFreq(uint id, UInt16 band);

		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzGetNumPresets")] 
		static extern UInt16 fxEqlzGetNumPresets(uint id);
		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzUsePreset")] 
		static extern bool fxEqlzUsePreset(uint id, UInt16 preset);
		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzGetCurrPreset")] 
		static extern UInt16 fxEqlzGetCurrPreset(uint id);
		[DllImport("libNativeAudio.so", EntryPoint = "fxEqlzGetPresetName")] 
		static extern bool fxEqlzGetPresetName(uint id, UInt16 preset, System.Text.StringBuilder name, UInt16 namelen);


		public NativeEqualizer (uint effectId, uint audioSessionId) : base(effectId, audioSessionId) { }

		public short CurrentPreset {
			get {
				return Convert.ToInt16 (fxEqlzGetCurrPreset (ID));
			}
		}

		public short NumberOfBands {
			get {
				return Convert.ToInt16 (fxEqlzGetNumBands (ID));
			}
		}

		public short NumberOfPresets {
			get {
				return Convert.ToInt16 (fxEqlzGetNumPresets (ID));
			}
		}

		/// <summary>
		/// This implementation has no frequency-to-band lookup and throws NotSupportedException for
		/// every input.
		/// </summary>
		public short GetBand (int frequency)
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// A negative band throws OverflowException; the level is passed through signed, and the
		/// native bool result is not returned to the caller.
		/// </summary>
		public void SetBandLevel (short band, short level)
		{
			fxEqlzSetBandLevel (ID, Convert.ToUInt16 (band), level);
		}

		public short GetBandLevel (short band)
		{
			return fxEqlzGetBandLevel (ID, Convert.ToUInt16 (band));
		}


		/// <summary>
		/// Two native calls produce a two-element array of [minimum, maximum].
		/// </summary>
		public short[] GetBandLevelRange ()
		{
			return new Int16[] { fxEqlzGetMinBandLevel (ID), fxEqlzGetMaxBandLevel (ID) };
		}

		/// <summary>
		/// Returns [minimum, maximum] for one band. The unsigned native values are converted with a
		/// checked Convert.ToInt32, so anything above int.MaxValue throws.
		/// </summary>
		public int[] GetBandFreqRange (short band)
		{
			return new int [] { Convert.ToInt32 (fxEqlzGetMinBandFreq (ID, Convert.ToUInt16 (band))),
								Convert.ToInt32 (fxEqlzGetMaxBandFreq (ID, Convert.ToUInt16 (band))) };
		}

		public int GetCenterFreq (short band)
		{
			return Convert.ToInt32 (fxEqlzGetCenterBandFreq (ID, Convert.ToUInt16 (band)));
		}

		/// <summary>
		/// The native call fills a 64-character buffer whose capacity is passed as the length
		/// limit. If it reports failure, a one-based label is returned instead, for example preset
		/// 0 gives "Preset 1".
		/// </summary>
		public string GetPresetName (short preset)
		{
			var name = new System.Text.StringBuilder (64);
			bool retrieved = fxEqlzGetPresetName (ID, Convert.ToUInt16 (preset), name, Convert.ToUInt16 (name.Capacity));
			return retrieved ? name.ToString () : String.Format("Preset {0}", preset + 1);
		}

		public void UsePreset (short preset)
		{
			fxEqlzUsePreset (ID, Convert.ToUInt16 (preset));
		}
	}

	public class NativeVirtualizer : NativeEffect, IVirtualizer
	{
		private static string TAG = "NativeVirtualizer";

		[DllImport("libNativeAudio.so", EntryPoint = "fxVirtSetStrength")] 
		static extern void fxVirtSetStrength(uint id, UInt16 strength);
		[DllImport("libNativeAudio.so", EntryPoint = "fxVirtGetRoundedStrength")] 
		static extern UInt16 fxVirtGetRoundedStrength(uint id);
		[DllImport("libNativeAudio.so", EntryPoint = "fxVirtIsStrengthSupported")] 
		static extern bool fxVirtIsStrengthSupported(uint id);


		public NativeVirtualizer (uint effectId, uint audioSessionId) : base(effectId, audioSessionId) { }

		/// <summary>
		/// Works like NativeBassBoost.RoundedStrength, using the virtualizer's native call and the
		/// same checked Int16 conversion.
		/// </summary>
		public short RoundedStrength {
			get {
				return Convert.ToInt16 (fxVirtGetRoundedStrength (ID));
			}
		}

		public bool StrengthSupported {
			get {
				return fxVirtIsStrengthSupported(ID);
			}
		}

		/// <summary>
		/// As with the bass boost, a negative strength throws OverflowException before reaching
		/// native code.
		/// </summary>
		public void SetStrength (short strength)
		{
			fxVirtSetStrength (ID, Convert.ToUInt16 (strength));
		}
	}
}
