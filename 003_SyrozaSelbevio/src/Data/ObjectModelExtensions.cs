/*
 * Extension helpers that turn object models into keys, subtitle strings, spotlight cards, and
 * radio-station keys and types. Most helpers test the model against concrete model types in a
 * fixed order and use the first match. GetSpotlightContentItem builds on GetSecondary for its
 * second line of text. When no station can be derived, the station helpers log a warning under the
 * shared TAG and return the empty key or type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena;

using Syroza.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;

using Vernacular;

namespace Syroza.Selbevio.Data
{
    public static class ObjectModelExtensions
    {
        private const string TAG = "ObjectModelExtensions";

        public static IEnumerable<ObjectKey> ToKeysEnumerable<T>(this IEnumerable<T> models) where T : ObjectModel
        {
            return models.Select(model => model.ObjectKey);
        }
        /// <summary>
        /// Yields nothing for a null model, so callers get an empty sequence instead of a null key.
        /// </summary>
        public static IEnumerable<ObjectKey> ToKeysEnumerable(this ObjectModel model)
        {
            if (model != null)
            {
                yield return model.ObjectKey;
            }
        }
        public static IEnumerable<ObjectKey> ToKeysEnumerable(this ObjectKey key)
        {
            yield return key;
        }

        /// <summary>
        /// Checks types in order and returns on the first match; a User with null TopArtists falls
        /// through and ends at null, as does any type not listed.
        /// </summary>
        public static string GetSecondary(this ObjectModel model)
        {
            var track = model as Track;
            var album = model as Album;
            var playlist = model as Playlist;
            var user = model as User;
            var station = model as Station;
            var limitedDownloads = model as LimitedDownloads;
            var liveRadioStream = model as LiveRadioStream;

            if (track != null)
            {
                return track.ArtistName;
            }
            if (album != null)
            {
                return album.ArtistDisplayName;
            }
            if (playlist != null)
            {
                return SelbevioCatalog.GetPlaylistCreatorString(playlist);
            }
            if (user != null && user.TopArtists != null)
            {
                // Joins artist display names with a comma and space, so two artists A and B give
                // "A, B"; an empty TopArtists list gives an empty string.
                return string.Join(", ", user.TopArtists.Select((artist) => { return artist.ArtistDisplayName; }));
            }
            if (station != null)
            {
                return station.GetDescriptiveText();
            }
            if (limitedDownloads != null)
            {
                // The count placed in the localized text comes from the session's download limit,
                // not from the model.
                return Catalog.Format(Catalog.GetString("Your {0} songs to play anytime", "{0} is the number of downloads a user is allowed"), Session.SelectDownloadLimits);
            }
            if (liveRadioStream != null)
            {
                return liveRadioStream.Market;
            }

            return null;
        }

        public static SpotlightContentItem GetSpotlightContentItem(this ObjectModel model)
        {
            // A track's grid icon is preferred; when the model is not a track or that icon is
            // null, the model's general IconUri is used.
            Uri iconUri = null;

            var track = model as Track;
            if (track != null)
            {
                iconUri = track.GridIconUri;
            }

            if (iconUri == null)
            {
                iconUri = model.IconUri;
            }

            return new SpotlightContentItem
            {
                Primary = model.Name,
                Secondary = model.GetSecondary(),
                ContentUri = iconUri,
                Key = model.ObjectKey.ToString()
            };
        }

        /// <summary>
        /// A Source yields its RadioKey only when HasRadio is true; otherwise, and for models that
        /// are neither Source nor User, the result stays ObjectKey.Empty. The warning fires
        /// whenever the result is empty, including when the chosen key was itself empty.
        /// </summary>
        public static ObjectKey GetStationKey(this ObjectModel model)
        {
            var result = ObjectKey.Empty;

            if (model is Source && ((Source)model).HasRadio)
            {
                result = ((Source)model).RadioKey;
            }
            else if (model is User)
            {
                result = ((User)model).TasteProfileRadioKey;
            }

            if (result == ObjectKey.Empty)
            {
                Log.Warning(TAG, "GetStationKey could not create valid station key from model: {0}", model.ObjectKey);
            }

            return result;
        }

        public static ObjectType GetStationType(this ObjectModel model)
        {
            var result = ObjectType.Empty;

            var source = model as Source;
            var user = model as User;

            // Each radio-capable source kind maps to its own two-letter station type; a Source
            // with radio that is none of these five kinds keeps ObjectType.Empty and triggers the
            // warning below.
            if (source != null && source.HasRadio)
            {
                if (source is Artist) { result = (ObjectType)"rr"; }
                else if (source is Track) { result = (ObjectType)"sr"; }
                else if (source is Album) { result = (ObjectType)"ar"; }
                else if (source is Playlist) { result = (ObjectType)"pr"; }
                else if (source is Label) { result = (ObjectType)"lr"; }
            }
            else if (user != null)
            {
                result = (ObjectType)"tp";
            }

            if (result == ObjectType.Empty)
            {
                Log.Warning(TAG, "GetStationType could not create valid station type from model: {0}", model.ObjectKey);
            }

            return result;
        }

        public static string GetDisplayTextForClrType(this ObjectModel model)
        {
            if (model is Album) { return Catalog.GetString("Album", null); }
            if (model is Playlist) { return Catalog.GetString("Playlist", null); }
            if (model is Track) { return Catalog.GetString("Song", null); }
            if (model is Artist) { return Catalog.GetString("Artist", null); }
            if (model is User) { return Catalog.GetString("User", null); }
            if (model is Station) { return Catalog.GetString("Station", null); }

            return null;
        }

        public static bool UseStationButton(this ObjectModel model)
        {
            // An editorial collection item is judged by the content it wraps, one level deep, so
            // wrapped stations and live radio streams also get the station button.
            var editorialCollectionItem = model as EditorialCollectionItem;
            if (editorialCollectionItem != null)
            {
                model = editorialCollectionItem.Content;
            }

            if (model is Station || model is LiveRadioStream)
            {
                return true;
            }
            return false;
        }
    }
}
