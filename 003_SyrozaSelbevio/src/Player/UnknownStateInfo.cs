/*
 * Track name, artist, source key and icon URI for a player state. Two implicit operators convert
 * it to and from JSON under the keys trackName, artist, key and iconUri.
 */
namespace Syroza.Selbevio.Player
{
    using Hyena.Json;
    using Syroza.Selbevio.Data;
    using System;

    public class UnknownStateInfo
    {
        public string TrackName;
        public string ArtistName;
        public string SourceKey;
        public Uri IconUri;

        public UnknownStateInfo() { }

        public UnknownStateInfo(JsonObject data)
        {
            // A null JsonObject leaves every field null.
            if (data == null)
                return;

            TrackName = data.GetValueOrFallback(TrackName, "trackName");
            ArtistName = data.GetValueOrFallback(ArtistName, "artist");
            // A missing "iconUri" leaves IconUri null.
            string iconUri = data.GetValueOrFallback(string.Empty, "iconUri");        // Already checks for null
            // A non-empty value that is not an absolute URI makes new Uri throw
            // UriFormatException.
            if (!string.IsNullOrEmpty(iconUri))
                IconUri = new Uri(iconUri);


            SourceKey = (string)data.GetKey("key");
        }

        public static implicit operator JsonObject(UnknownStateInfo unknownState)
        {
            if (unknownState == null)
                return null;

            JsonObject data = new JsonObject();

            data.Add("trackName", unknownState.TrackName);
            data.Add("artist", unknownState.ArtistName);
            data.Add("iconUri", unknownState.IconUri.ToString());
            data.Add("key", unknownState.SourceKey.ToString());

            return data;
        }

        public static implicit operator UnknownStateInfo(JsonObject json)
        {
            // A null JsonObject maps to null rather than to an info with empty fields.
            return json == null ? null : new UnknownStateInfo(json);
        }
    }
}
