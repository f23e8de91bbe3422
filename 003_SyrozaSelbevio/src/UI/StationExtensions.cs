/*
 * Extension methods on Station derive display text, a JSON snapshot of the skip and DMCA
 * restrictions, and an image attribution type from the station's own fields. Attribution lookup
 * maps a size enum to a key in ImageSource and recognizes only one value, so every other case ends
 * in None.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena;
using Hyena.Json;

using Syroza;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;

using Vernacular;

namespace Syroza.Selbevio.UI
{
    public static class StationExtensions
    {
        private readonly static string TAG = typeof (StationExtensions).Name;

        #region String

        /// <summary>
        /// Prefers the description, then a comma-separated list of artist display names, and
        /// returns null when neither is present. A non-null but empty Artists list yields an empty
        /// string, not null.
        /// </summary>
        public static string GetDescriptiveText (this Station station)
        {
            if (!string.IsNullOrEmpty (station.Description)) {
                return station.Description;
            }

            if (station.Artists != null) {
                return string.Join (", ", station.Artists.Select (artist => artist.ArtistDisplayName));
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Returns null for stations without restrictions. The DMCA start time is converted with
        /// StringForJsonSerialization, and the dictionary capacity of 3 matches its three entries.
        /// </summary>
        public static JsonObject GetRestrictionsJson (this Station station)
        {
            if (station.HasRestrictions) {
                return new JsonObject (new Dictionary<string, object> (3) {
                    { "skips", station.Skips },
                    { "secondsUntilSkipsReset", station.SecondsUntilSkipsReset },
                    { "dmcaStartTime", station.DmcaStartTime.StringForJsonSerialization () }
                });
            }

            return null;
        }

        /// <summary>
        /// True when StationAttributionSourceForSize returns anything other than None.
        /// </summary>
        public static bool HasAttributionForSize (this Station station, StationAttributionSourceSize size)
        {
            return station.StationAttributionSourceForSize (size) != StationAttributionSourceType.None;
        }

        /// <summary>
        /// Returns None when ImageSource is null or empty, the size is neither Square nor
        /// Rectangle, the key is absent (logged as an error) or its value is empty. The value is
        /// lowercased before matching, so "BandPage" and "bandpage" both map to BandPage.
        /// </summary>
        public static StationAttributionSourceType StationAttributionSourceForSize (this Station station, StationAttributionSourceSize size)
        {
            if (station.ImageSource == null || station.ImageSource.Count () == 0) {
                return StationAttributionSourceType.None;
            }

            string imageSizeKeyString;

            switch (size) {
            case StationAttributionSourceSize.Square:
                imageSizeKeyString = "square";
                break;
            case StationAttributionSourceSize.Rectangle:
                imageSizeKeyString = "16X9";
                break;
            default:
                return StationAttributionSourceType.None;
            }

            string imageSourceString = null;

            if (!station.ImageSource.TryGetValue (imageSizeKeyString, out imageSourceString)) {
                Log.Error (TAG, "Source size: {0} not present in Station.ImageSource dictionary!", imageSizeKeyString);

                return StationAttributionSourceType.None;
            }

            if (String.IsNullOrEmpty (imageSourceString)) {
                return StationAttributionSourceType.None;
            }

            switch (imageSourceString.ToLower ()) {
            case "bandpage":
                return StationAttributionSourceType.BandPage;
            default:
                return StationAttributionSourceType.None;
            }
        }

        public static string GetStationTypeString (this Station station)
        {
            // Type is cast to string for the switch; only "gr" gets the localized "Genre", and all
            // other types use GetDisplayTextForClrType.
            switch ((string) station.Type) {
            // GENRE - display "GENRE" instead of "GR" on my music view and station detail
            case "gr":
                return Catalog.GetString ("Genre");
            default:
                return station.GetDisplayTextForClrType ();
            }
        }
    }
}
