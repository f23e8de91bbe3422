using System.Linq;

using Hyena.Json;

using Syroza.Selbevio.Data.Models;


namespace Syroza.Selbevio.Data.Updates
{
    /// <summary>
    /// Update that is dispatched when a user adds a track to their collection/music library
    /// </summary>
    public class AddTrackToCollectionUpdate : Update
    {
        private Album[] albums;

        /// <summary>
        /// Missing "albums" or "items" leave Albums null, not empty; each album goes through
        /// ModelFactory, so it is the shared cached instance.
        /// </summary>
        public AddTrackToCollectionUpdate(JsonObject data)
            : base(data)
        {
            object albumsObject;

            if (data.TryGetValue ("albums", out albumsObject)) {
                object albumItemsArray;
                var jsonObject = (JsonObject)albumsObject;
                if (jsonObject.TryGetValue("items", out albumItemsArray)) {
                    // Each element must be a JsonObject with "type" and "key", or the cast or the
                    // load throws out of the constructor.
                    Albums = ((JsonArray)albumItemsArray).Select(album =>
                        ModelFactory.Load<Album> ((JsonObject)album)).ToArray();
                }
            }
        }

        /// <summary>
        /// An album(s) that the user has added to their collection
        /// </summary>
        public Album[] Albums
        {
            get { return albums; }
            set
            {
                if (albums != value) {
                    albums = value;
                    NotifyPropertyChanged ("Albums");
                }
            }
        }
    }
}
