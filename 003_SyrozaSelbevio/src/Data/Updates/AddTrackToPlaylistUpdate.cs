using Hyena.Json;

using Syroza.Selbevio.Data.Models;


namespace Syroza.Selbevio.Data.Updates
{
    /// <summary>
    /// Update that is dispatched when a user adds a track to a playlist
    /// </summary>
    public class AddTrackToPlaylistUpdate : Update
    {
        private Playlist playlist;

        public AddTrackToPlaylistUpdate(JsonObject data)
            : base(data)
        {
            object playlistObject;

            if (data.TryGetValue ("playlist", out playlistObject))
            {
                // The playlist is the shared cached instance, so data in this update also
                // refreshes the same playlist shown elsewhere.
                Playlist = ModelFactory.Load <Playlist> ((JsonObject)playlistObject);
            }
        }

        /// <summary>
        /// The update's playlist
        /// </summary>
        public Playlist Playlist
        {
            get { return playlist; }
            set
            {
                if (playlist != value) {
                    playlist = value;
                    NotifyPropertyChanged ("Playlist");
                }
            }
        }
    }
}
