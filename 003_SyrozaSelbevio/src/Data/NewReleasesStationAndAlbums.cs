/*
 * Builds a new-releases result from a JSON object: each album under "albums" then "items" goes
 * into a list model, and the optional "station" object becomes a Station. Each nested value is
 * looked up and type-checked before use, so a missing or differently typed key leaves that part
 * empty instead of failing.
 */
using Hyena.Json;

using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data
{
    public class NewReleasesStationAndAlbums
    {
        public NewReleasesStationAndAlbums(JsonObject json)
        {
            if (json != null)
            {
                // Albums is created whenever json is non-null, even when there is no albums key; a
                // null json leaves both properties null.
                Albums = new ListModel<Album>();

                if (json.ContainsKey("albums"))
                {
                    var albums = json["albums"] as JsonObject;
                    if (albums != null && albums.ContainsKey("items"))
                    {
                        var items = albums["items"] as JsonArray;
                        if (items != null)
                        {
                            foreach (JsonObject item in items)
                            {
                                var releaseAlbum = ModelFactory.Load<Album>(item);
                                if (releaseAlbum != null)
                                {
                                    Albums.Add(releaseAlbum);
                                }
                            }

                            // This is reached only when an items array exists, and any item that
                            // ModelFactory.Load returns as null has already been skipped.
                            Albums.DoneLoading(true);
                        }
                    }
                }

                if (json.ContainsKey("station"))
                {
                    var station = json["station"] as JsonObject;
                    if (station != null)
                    {
                        Station = ModelFactory.Load<Station>(station);
                    }
                }
            }
        }

        public Station Station { get; private set; }

        public ListModel<Album> Albums { get; private set; }
    }
}
