/*
 * Creates, caches and drives audio effects for each player's audio session. The constructor asks
 * Android which effect types the device reports and keeps those that map to an AudioFxType;
 * ApplyFx and the capability getters act only on those types. GetFx builds an effect lazily on
 * first use through CreateEffect, which chooses three factory delegates for the kind and passes
 * them to CreateSelbevioEffect. That method creates either a native libNativeAudio effect or an
 * Android effect, depending on DeviceHelper.UseNativePlayback, and then wraps it. Effects are
 * cached under a key made of type name and session id, and RemoveFx drops every entry for a
 * session.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Media.Audiofx;

using Hyena;

using Selbevio.Android.Util;

using Java.Util;

using Syroza.Selbevio.Player;
using Syroza.Selbevio.Player.AudioFx;

namespace Selbevio.Android.Player.AudioFx
{
	public class AudioFxManager
	{
		/// <summary>
		/// These factories let CreateSelbevioEffect build any effect kind without naming concrete
		/// classes. The native factory takes unsigned effect and session ids; the Android one takes
		/// a priority and a signed session id.
		/// </summary>
		private delegate NativeEffect NativeFxInstantiator (uint effectId, uint audioSessionId);
		private delegate AndroidEffect AndroidFxInstantiator (int priority, int audioSessionId);
		private delegate ISelbevioEffect SelbevioFxInstantiator(IAudioEffect impl);

		/// <summary>
		/// The numeric values are what is passed to the native createAudioEffect. Unknown (9999) is
		/// used for any AudioFxType that has no case in AudioFxTypeToNativeFxType.
		/// </summary>
		private enum NativeFxType : uint
		{
			BassBoost = 0,
			Virtualizer = 1,
			Equalizer = 2,
			PresetReverb = 3,
			EnvironmentalReverb = 4,
			Visualizer = 5,
			Unknown = 9999
		}

		[System.Runtime.InteropServices.DllImport("libNativeAudio.so", EntryPoint = "createAudioEffect")]
		static extern uint createAudioEffect(uint type);

		private static string TAG = "AudioFxManager";
		/// <summary>
		/// Keys have the form "&lt;type&gt;-&lt;sessionId&gt;", for example "Equalizer-42".
		/// </summary>
		private static string KEY_SEPARATOR = "-";

		/// <summary>
		/// Cache of created effects, keyed by GetKeyForFx; supported_effects holds each
		/// device-reported type at most once.
		/// </summary>
		Dictionary<string, ISelbevioEffect> audio_effects;
		List<AudioFxType> supported_effects;

		public AudioFxManager ()
		{
			audio_effects = new Dictionary<string, ISelbevioEffect> ();
			supported_effects = new List<AudioFxType> ();
			// Several effect descriptors can share one type, so the Contains check keeps a single
			// entry per AudioFxType.
			var effects = AudioEffect.QueryEffects ();
			AudioFxType type;
			foreach (var effect in effects) {
				type = AndroidFxUtil.GetAudioFxTypeForUUID (effect.Type);
				if (type != AudioFxType.None && !supported_effects.Contains (type)) {
					supported_effects.Add (type);
				}
			}
		}

		public List<AudioFxType> SupportedEffects {
			get {
				return supported_effects;
			}
		}

		private static NativeFxType AudioFxTypeToNativeFxType (AudioFxType type)
		{
			var nativeType = NativeFxType.Unknown;
			switch (type) {
			case AudioFxType.BassBoost:
				nativeType = NativeFxType.BassBoost;
				break;
			case AudioFxType.Equalizer:
				nativeType = NativeFxType.Equalizer;
				break;
			case AudioFxType.Virtualizer:
				nativeType = NativeFxType.Virtualizer;
				break;
			case AudioFxType.PresetReverb:
				nativeType = NativeFxType.PresetReverb;
				break;
			case AudioFxType.EnvReverb:
				nativeType = NativeFxType.EnvironmentalReverb;
				break;
			case AudioFxType.Visualizer:
				nativeType = NativeFxType.Visualizer;
				break;
			default:
				break;
			}
			return nativeType;
		}

		/// <summary>
		/// On the native path, a returned id of 0 is treated as failure and no implementation is
		/// made. On the Android path, priority 0 is used and a Java exception is logged, leaving
		/// impl null. The wrapper is created only when an implementation exists; otherwise the
		/// method returns null.
		/// </summary>
		private static ISelbevioEffect CreateSelbevioEffect (AudioFxType type, int audioSessionId, bool native, 
		                                             NativeFxInstantiator createNativeFx, AndroidFxInstantiator createAndroidFx, SelbevioFxInstantiator createSelbevioFx)
		{
			ISelbevioEffect effect = null;
			IAudioEffect impl = null;
			if (native) {
				var nativeId = createAudioEffect (Convert.ToUInt32 (AudioFxTypeToNativeFxType (type)));
				if (nativeId > 0) {
					impl = createNativeFx (nativeId, Convert.ToUInt32 (audioSessionId));
				}
			} else {
				try {
					impl = createAndroidFx (0, audioSessionId);
				}
				catch (Java.Lang.Exception e) {
					Hyena.Log.Error (TAG, "Unable to create android bass boost, exception caught: {0}", new object [] {e.ToString ()});
				}
			}
			if (impl != null) {
				effect = createSelbevioFx (impl);
			}
			return effect;
		}

		/// <summary>
		/// Only BassBoost, Virtualizer and Equalizer get factories. Any other type, such as
		/// PresetReverb even when the device supports it, leaves the delegates null and returns
		/// null, which GetFx then logs as a creation failure.
		/// </summary>
		private ISelbevioEffect CreateEffect (AudioFxType type, int audioSessionId)
		{
			ISelbevioEffect selbevio = null;
			NativeFxInstantiator nativeCreator = null;
			AndroidFxInstantiator androidCreator = null;
			SelbevioFxInstantiator wrapImplCreator = null;

			var useNative = DeviceHelper.UseNativePlayback;

			switch (type) {
			case AudioFxType.BassBoost:
				nativeCreator = new NativeFxInstantiator ((effectId, sessionId) => {
					return new NativeBassBoost(effectId, sessionId);	
				});
				androidCreator = new AndroidFxInstantiator ((priority, sessionId) => {
					return new AndroidBassBoost(priority, sessionId);	
				});
				wrapImplCreator = new SelbevioFxInstantiator ((impl) => {
					return new Syroza.Selbevio.Player.AudioFx.SelbevioBassBoost(impl as IBassBoost);	
				});
				break;
			case AudioFxType.Virtualizer:
				nativeCreator = new NativeFxInstantiator ((effectId, sessionId) => {
					return new NativeVirtualizer(effectId, sessionId);	
				});
				androidCreator = new AndroidFxInstantiator ((priority, sessionId) => {
					return new AndroidVirtualizer(priority, sessionId);	
				});
				wrapImplCreator = new SelbevioFxInstantiator ((impl) => {
					return new Syroza.Selbevio.Player.AudioFx.SelbevioVirtualizer(impl as IVirtualizer);	
				});
				break;
			case AudioFxType.Equalizer:
				nativeCreator = new NativeFxInstantiator ((effectId, sessionId) => {
					return new NativeEqualizer(effectId, sessionId);	
				});
				androidCreator = new AndroidFxInstantiator ((priority, sessionId) => {
					return new AndroidEqualizer(priority, sessionId);	
				});
				wrapImplCreator = new SelbevioFxInstantiator ((impl) => {
					return new Syroza.Selbevio.Player.AudioFx.SelbevioEqualizer(impl as IEqualizer);	
				});
				break;
			default:
				break;
			}

			if (nativeCreator != null && androidCreator != null && wrapImplCreator != null) {
				selbevio = CreateSelbevioEffect(type, audioSessionId, useNative, nativeCreator, androidCreator, wrapImplCreator);
			}

			return selbevio;
		}

		private string GetKeyForFx (AudioFxType type, IAudioPlayer player)
		{
			return type.ToString () + KEY_SEPARATOR + Convert.ToString (player.SessionId);
		}

		/// <summary>
		/// The separator keeps session ids apart: for session 42 the suffix "-42" does not match
		/// "Equalizer-142", because the character before "42" there is "1".
		/// </summary>
		private string GetPartialKey (IAudioPlayer player)
		{
			return KEY_SEPARATOR + Convert.ToString (player.SessionId);
		}

		/// <summary>
		/// A failed creation is not cached, so the next call for the same type and session tries to
		/// create the effect again.
		/// </summary>
		private ISelbevioEffect GetFx (AudioFxType type, IAudioPlayer player)
		{
			ISelbevioEffect fx = null;
			var key = GetKeyForFx (type, player);
			if (!audio_effects.TryGetValue (key, out fx)) {
				fx = CreateEffect (type, player.SessionId);
				if (fx != null) {
					audio_effects.Add (key, fx);
				} else {
					Log.Error (TAG, "Could not create audio effect {0}", new object []{type.ToString()});
				}
			}
			return fx;
		}

		/// <summary>
		/// A null player or a session id of zero or below is rejected.
		/// </summary>
		private bool IsValidPlayer (IAudioPlayer player)
		{
			if (player == null) {
				Log.Info (TAG, "IsValidPlayer: player is null");
				return false;
			}
			if (player.SessionId <= 0) {
				Log.Info (TAG, "IsValidPlayer: invalid session id: {0}", player.SessionId);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only touches an effect that is already cached. It neither creates nor removes one, so a
		/// later ApplyFx reuses the same disabled effect and re-enables it.
		/// </summary>
		public void DisableFx (AudioFxType type, IAudioPlayer player)
		{
			if (!IsValidPlayer (player)) {
				Log.Info (TAG, "Invalid player given to DisableFx");
				return;
			}
			ISelbevioEffect fx = null;
			var key = GetKeyForFx (type, player);
			if (audio_effects.TryGetValue (key, out fx)) {
				if (fx.Enabled) {
					fx.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Unsupported types are rejected before any effect is created. Otherwise the effect is
		/// enabled first, and then the parameters are handed to its Apply unchanged.
		/// </summary>
		public void ApplyFx (AudioFxType type, IAudioPlayer player, KeyValuePair<string, Object> [] parameters)
		{
			if (!IsValidPlayer (player)) {
				Log.Info (TAG, "Invalid player given to ApplyFx");
				return;
			}
			if (!supported_effects.Contains (type)) {
				Log.Error (TAG, "Audio effect {0} is not supported on this device", new object []{type.ToString ()});
				return;
			}

			var fx = GetFx (type, player);
			if (fx != null) {
				if (!fx.Enabled) {
					fx.Enabled = true;
				}
				fx.Apply (player, parameters);
			}
		}

		/// <summary>
		/// Removes the session's entries from the cache and returns how many were removed. The
		/// matches are copied with ToArray first, because a Dictionary cannot be modified while it
		/// is being enumerated. The effects are not disabled here.
		/// </summary>
		public int RemoveFx (IAudioPlayer player)
		{
			if (!IsValidPlayer (player)) {
				Log.Info (TAG, "Invalid player given to RemoveFx");
				return 0;
			}
			int count = 0;
			KeyValuePair<String, ISelbevioEffect>[] removeItems = audio_effects.Where (kvp => kvp.Key.EndsWith (GetPartialKey(player), StringComparison.Ordinal)).ToArray ();
			foreach (KeyValuePair<String, ISelbevioEffect> removeKvp in removeItems) {
				audio_effects.Remove (removeKvp.Key);
				count++;
			}
			return count;
		}

		/// <summary>
		/// The support check runs first, so an unsupported type returns null even when the player
		/// is null. A null player or a non-positive session id then throws. As a side effect, GetFx
		/// may create and cache the effect.
		/// </summary>
		private ISelbevioEffect SafeGetFx (AudioFxType type, IAudioPlayer player)
		{
			if (!supported_effects.Contains (type)) {
				Log.Error (TAG, "Cannot get capabilities for audio effect {0}, as it is not supported on this device", new object [] {type.ToString ()});
				return null;
			}
			ISelbevioEffect fx = null;
			if (player == null || player.SessionId <= 0) {
				throw new Exception ("IAudioPlayer is null!");
			}
			fx = GetFx (type, player);
			return fx;
		}

		/// <summary>
		/// Returns null when the type is unsupported or the effect cannot be created.
		/// </summary>
		public KeyValuePair<string, object>[] GetFxCapabilities (AudioFxType type, IAudioPlayer player)
		{
			var fx = SafeGetFx (type, player);
			if (fx != null) {
				var capabilities = fx.GetCapabilities ();
				return capabilities;
			}

			return null;
		}

		public object GetFxCapability (AudioFxType type, IAudioPlayer player, string capability)
		{
			var fx = SafeGetFx (type, player);
			if (fx != null) {
				var capability_value = fx.GetCapability (capability);
				return capability_value;
			}
			
			return null;
		}
	}
}
