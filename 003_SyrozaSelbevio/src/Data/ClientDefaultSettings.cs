/*
 * Reads client configuration values out of a JSON object and exposes them as typed properties. The
 * streaming settings, the encoding info and the quality-to-bitrate map are built on first access
 * and cached in fields; every other property reads the JSON again on each call. Bitrate properties
 * go through EncodingInfo, turning "aac-…" keys into StreamQuality values with
 * JsonKeyToStreamQuality. PremiumBitrate and AsteriskQuality work the other way, looking a bitrate
 * number up in AvailableBitrates. Missing nested objects are replaced by empty ones, so lookups
 * fall through to default values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hyena.Json;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Data
{
	public class ClientDefaultSettings : JsonObject
	{
		/// <summary>
		/// Filled on the first read of StreamingSettings and never reset, so later changes to the
		/// JSON are not picked up.
		/// </summary>
		private ClientDefaultStreamingSettings streaming_settings;
		private ClientDefaultEncodingInfo encoding_info;
		/// <summary>
		/// Cache for AvailableBitrates; it stays null while AacBitrates is null, so the build is
		/// retried on every read until then.
		/// </summary>
		private IDictionary<StreamQuality, int> available_bitrates;
		
		public ClientDefaultSettings (JsonObject json) : base (json)
		{
		}
		
		public ClientDefaultStreamingSettings StreamingSettings {
			get {
				if (streaming_settings == null) {
					var ss_object = GetValueOrDefault<JsonObject> ("mobileStreamingConfig");
					// An empty object stands in for a missing section, so the settings object is
					// never given null.
					var eff_object = ss_object ?? new JsonObject ();
					streaming_settings = new ClientDefaultStreamingSettings (eff_object);
				}
				return streaming_settings;
			}
		}
		
		public ClientDefaultEncodingInfo EncodingInfo {
			get {
				encoding_info = encoding_info ?? new ClientDefaultEncodingInfo (GetValueOrDefault<JsonObject> ("encodingInfo"));
				return encoding_info;
			}
		}
		
		public int TosVersion {
			get { return GetValueOrDefault<int> ("tosVersion"); }
		}
		
		public int SelectDownloadLimits {
			get {
				// Reads the "Plus" entry of "downloadLimits"; the empty fallback makes a missing
				// section yield the int default.
				var dl_object = this.GetValueOrDefault<JsonObject> ("downloadLimits") ?? new JsonObject ();
				return dl_object.GetValueOrDefault<int> ("Plus");
			}
		}
		
		public int FirstDayDailyDownloadLimit {
			get { return DailyDownloadLimits.Item1; }
		}
		
		public int StandardDailyDownloadLimit {
			get { return DailyDownloadLimits.Item2; }
		}
		
		/// <summary>
		/// Parsed again on each call, so each of the two properties above does its own lookup. For
		/// example, {"Plus":{"firstDay":10,"standard":5}} gives (10, 5).
		/// </summary>
		public Tuple<int, int> DailyDownloadLimits {
			get {
				var dl_object = GetValueOrDefault<JsonObject> ("dailyDownloadLimits") ?? new JsonObject ();
				var plus_object = dl_object.GetValueOrDefault<JsonObject> ("Plus") ?? new JsonObject ();
				var first_day = plus_object.GetValueOrDefault<int> ("firstDay");
				var standard = plus_object.GetValueOrDefault<int> ("standard");
				return new Tuple<int, int> (first_day, standard);
			}
		}
		
		public StreamQuality RecommendedBitrateWeb {
			get {
				// The country config holds a key such as "aac-high", which is translated here;
				// without the config the result is Unknown.
				if (EncodingInfo != null && EncodingInfo.AacCountryConfig != null) {
					return JsonKeyToStreamQuality (EncodingInfo.AacCountryConfig.Web);
				}
				return StreamQuality.Unknown;
			}
		}
		
		public StreamQuality RecommendedBitrateMobileCellular {
			get {
				if (EncodingInfo != null && EncodingInfo.AacCountryConfig != null) {
					return JsonKeyToStreamQuality (EncodingInfo.AacCountryConfig.MobileCellular);
				}
				return StreamQuality.Unknown;
			}
		}
		
		public StreamQuality RecommendedBitrateMobileWifi {
			get {
				if (EncodingInfo != null && EncodingInfo.AacCountryConfig != null) {
					return JsonKeyToStreamQuality (EncodingInfo.AacCountryConfig.MobileWifi);
				}
				return StreamQuality.Unknown;
			}
		}
		
		public StreamQuality RecommendedBitrateMobileOffline {
			get {
				if (EncodingInfo != null && EncodingInfo.AacCountryConfig != null) {
					return JsonKeyToStreamQuality (EncodingInfo.AacCountryConfig.MobileOffline);
				}
				return StreamQuality.Unknown;
			}
		}
		
		/// <summary>
		/// Maps quality to bitrate. For example, {"aac-low":96,"aac-high":320} becomes {Low:96,
		/// High:320}.
		/// </summary>
		public IDictionary<StreamQuality, int> AvailableBitrates {
			get {
				if (available_bitrates != null) {
					return available_bitrates;
				}
				if (EncodingInfo == null || EncodingInfo.AacBitrates == null) {
					return null;
				}
				var bitrates = new Dictionary<StreamQuality, int> ();
				// Keys that map to Unknown all land on the same entry; the last one read wins.
				foreach (var key in EncodingInfo.AacBitrates.Keys) {
					var quality = JsonKeyToStreamQuality (key);
					bitrates [quality] = EncodingInfo.AacBitrates.GetValueOrDefault<int> (key);
				}
				available_bitrates = bitrates;
				return bitrates;
			}
		}
		
		/// <summary>
		/// Sorts pairs by bitrate in ascending order.
		/// </summary>
		static Comparison<KeyValuePair<Player.StreamQuality, int>> abx =
			(first, second) => first.Value.CompareTo(second.Value);
		
		public IList<KeyValuePair<StreamQuality, int>> OrderedAvailableBitrates {
			get {
				var bitrates = AvailableBitrates;
				if (bitrates == null) {
					return new List<KeyValuePair<StreamQuality, int>> ();
				}
				// Sorts a copy, so the cached dictionary is left as it is.
				var list = bitrates.ToList();
				list.Sort(abx);
				return list;
			}
		}
		
		public StreamQuality PremiumBitrate {
			get {
				if (EncodingInfo == null || AvailableBitrates == null) {
					return StreamQuality.Unknown;
				}
				// If two qualities share the premium bitrate, the dictionary's enumeration order
				// decides which one is returned.
				foreach (var pair in AvailableBitrates) {
					if (pair.Value == EncodingInfo.PremiumBitrate) {
						return pair.Key;
					}
				}
				return StreamQuality.Unknown;
			}
		}
		
		public StreamQuality AsteriskQuality {
			get {
				if (EncodingInfo == null || AvailableBitrates == null) {
					return StreamQuality.Unknown;
				}
				foreach (var pair in AvailableBitrates) {
					if (pair.Value == EncodingInfo.AsteriskBitrate) {
						return pair.Key;
					}
				}
				return StreamQuality.Unknown;
			}
		}
		
		public int GetBitrateForStreamQuality (StreamQuality quality)
		{
			// Returns 0 both when there is no bitrate map and when the quality is absent from it.
			if (AvailableBitrates != null && AvailableBitrates.ContainsKey (quality)) {
				return AvailableBitrates [quality];
			} else {
				return 0;
			}
		}
		
		public int DeviceLimit {
			get {
				return GetValueOrDefault<int> ("deviceLimit");
			}
		}
		
		public string HelpURL {
			get {
				return GetValueOrDefault<string> ("helpHomeUrl");
			}
		}
		
		public string ContactSupportURL {
			get {
				return GetValueOrDefault<string> ("assistlyEmailUrl");
			}
		}
		
		#region Private Methods
		
		/// <summary>
		/// Any other key, including null, maps to Unknown.
		/// </summary>
		StreamQuality JsonKeyToStreamQuality (string key)
		{
			switch (key) {
			case "aac-low":
				return StreamQuality.Low;
			case "aac-very-low":
				return StreamQuality.VeryLow;
			case "aac-super-low":
				return StreamQuality.SuperLow;
			case "aac-high":
				return StreamQuality.High;
			case "aac-very-high":
				return StreamQuality.VeryHigh;
			default :
				return StreamQuality.Unknown;
			}
		}
		
		public bool IsPlusAvailable {
			get {
				return GetValueOrDefault<bool> ("isPlusAvailable");
			}
		}
		
		#endregion
		
	}
}
