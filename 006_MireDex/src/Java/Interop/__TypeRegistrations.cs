/*
 * Maps Java class names in the com/miredex/player package to .NET types, so the Android runtime
 * can pick a managed wrapper for a Java object. RegisterPackages gives TypeManager the package
 * prefix and one converter. On its first call, the converter builds a table of
 * "javaName:managedName" entries and then passes each query to Lookup. Lookup asks TypeManager for
 * the managed type name and resolves it with Type.GetType, returning null when no entry matches.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {
		public static void RegisterPackages ()
		{
			// Registers one lookup per Java package prefix; a Java type under
			// "com/miredex/player" is resolved through the converter at the same index.
			global::Android.Runtime.TypeManager.RegisterPackages (new string[] { "com/miredex/player" }, new global::System.Converter <string, global::System.Type> [] { lookup_com_miredex_player_package });
		}

		/// <summary>
		/// Stays null until the first lookup fills it, and is reused by every later lookup.
		/// </summary>
		static string[] package_com_miredex_player_mappings;

		static global::System.Type Lookup (string[] mappings, string javaType)
		{
			var type = TypeManager.LookupTypeMapping (mappings, javaType);
			// Type.GetType returns null when the name cannot be resolved, so callers can get null
			// here even when a mapping entry exists.
			return type != null ? global::System.Type.GetType (type) : null;
		}

		static global::System.Type lookup_com_miredex_player_package (string klass)
		{
			// If two threads reach this check at once, each builds an identical array and one
			// assignment wins, so the entries seen are the same either way.
			if (package_com_miredex_player_mappings == null) {
				// A Java "$" inner-class name maps to a managed nested name written with "/", e.g.
				// "com/miredex/player/MediaPlayer$Error" becomes
				// "MireDex.Player.MediaPlayer/Error".
				package_com_miredex_player_mappings = new string[] {
					"com/miredex/player/CuePoint:MireDex.Player.CuePoint",
					"com/miredex/player/MediaPlayer:MireDex.Player.MediaPlayer",
					"com/miredex/player/MediaPlayer$Error:MireDex.Player.MediaPlayer/Error",
					"com/miredex/player/MediaPlayer$RequestedAction:MireDex.Player.MediaPlayer/RequestedAction",
					"com/miredex/player/MediaPlayer$State:MireDex.Player.MediaPlayer/State",
					"com/miredex/player/StationBundle:MireDex.Player.StationBundle",
					"com/miredex/player/StreamBundle:MireDex.Player.StreamBundle",
					"com/miredex/player/StreamPlayer:MireDex.Player.StreamPlayer",
					"com/miredex/player/TrackingUtil:MireDex.Player.TrackingUtil",
					"com/miredex/player/TrackingUtil$PrefetchAdvertisingIdTask:MireDex.Player.TrackingUtil/PrefetchAdvertisingIdTask",
					"com/miredex/player/SyvoraPlayer:MireDex.Player.SyvoraPlayer",
					"com/miredex/player/SyvoraPlayer$PlayerLocationListener:MireDex.Player.SyvoraPlayer/PlayerLocationListener",
					"com/miredex/player/SyvoraPlayer$ProvisioningTask:MireDex.Player.SyvoraPlayer/ProvisioningTask",
				};
			}
			return Lookup (package_com_miredex_player_mappings, klass);
		}
	}
}
