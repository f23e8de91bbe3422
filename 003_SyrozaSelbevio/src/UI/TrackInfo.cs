/*
 * Holds a flat summary of a track for the UI. It is built from a Track or from a Hyena JsonObject,
 * and implicit operators convert it back to JSON. The JSON form carries only name, artist,
 * iconUri, key, album, albumArtist and type, so a round trip resets Hidden to false and the
 * background image fields to null and empty. Empty, the all-default value, stands for a null
 * JsonObject in both directions.
 */
using System;
using Hyena.Json;
using Android.Graphics.Drawables;

using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI
{
	public struct TrackInfo
	{
		public static TrackInfo Empty = default(TrackInfo);

		public string TrackName;
		public string ArtistName;
		public string AlbumName;
		public string ObjectKey;
		public string AlbumArtistName;
		public string Type;
		public Uri IconUri;
		public bool Hidden;
		public string BackgroundImageUrlString;
		public Uri BackgroundImageUri;

		public TrackInfo(JsonObject data)
		{
			if (data == null)
			{
				// Assigning this in a struct constructor sets every field in one step, as C#
				// requires before the constructor returns.
				this = TrackInfo.Empty;
				return;
			}

			TrackName = data.GetValueOrFallback<String>(String.Empty, "name");
			ArtistName = data.GetValueOrFallback<String>(String.Empty, "artist");
			// A missing or empty "iconUri" produces a null IconUri.
			string iconUri = data.GetValueOrFallback<String>(String.Empty, "iconUri");
			// A value that is not a valid absolute URI makes the Uri constructor throw.
			IconUri = String.IsNullOrEmpty(iconUri) ? null : new Uri(iconUri);
			ObjectKey = (string)data.GetKey("key");
			AlbumName = data.GetValueOrFallback<String>(String.Empty, "album");
			AlbumArtistName = data.GetValueOrFallback<String>(String.Empty, "albumArtist");
			// Fixed to "ot"; the JSON "type" key is not read.
			Type = "ot";
			Hidden = false;
			BackgroundImageUri = null;
			BackgroundImageUrlString = String.Empty;
		}

		public static TrackInfo FromTrack(Track t)
		{
			if (t == null)
				return Empty;

			TrackInfo info = new TrackInfo {
				TrackName = t.Name,
				ArtistName = t.ArtistDisplayName,
				AlbumName = t.AlbumName,
				AlbumArtistName = t.AlbumArtistName,
				ObjectKey = t.ObjectKey.ToString(),
				IconUri = t.IconUri,
				BackgroundImageUrlString = t.BackgroundImageUrlString,
				BackgroundImageUri = t.BackgroundImageUrl,
				Type = "ot"
			};
			
			return info;
		}

		public bool DataEquals(TrackInfo other)
		{
			if (Equals(other))
				return true;

			// a and b are copies, so clearing Hidden leaves this and other unchanged, and the
			// comparison ignores only Hidden.
			TrackInfo a = this, b = other;
			a.Hidden = b.Hidden = false;
			return a.Equals(b);
		}

		public static implicit operator JsonObject(TrackInfo trackInfo)
		{
			// Empty becomes null, mirroring the reverse operator.
			if (trackInfo.Equals(Empty))
				return null;

			JsonObject json = new JsonObject();

			json.Add("name", trackInfo.TrackName);
			json.Add("artist", trackInfo.ArtistName);
			// A non-empty summary with a null ObjectKey throws here.
			json.Add("iconUri", trackInfo.IconUri == null ? String.Empty : trackInfo.IconUri.ToString());
			json.Add("key", trackInfo.ObjectKey.ToString());
			json.Add("album", trackInfo.AlbumName);
			json.Add("albumArtist", trackInfo.AlbumArtistName);
			json.Add("type", trackInfo.Type);

			return json;
		}

		public static implicit operator TrackInfo(JsonObject json)
		{
			return json == null ? Empty : new TrackInfo(json);
		}
	}
}
