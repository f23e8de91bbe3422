/*
 * Pairs a PlaylistInvolvement value with a playlist list; the constructor is the only place that
 * sets them, because their setters are private.
 */
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;


namespace Syroza.Selbevio.Data.Models
{
    public class PlaylistGroup
    {
        public PlaylistGroup (PlaylistInvolvement involvement, ListModel<Playlist> playlists)
        {
            this.Involvement = involvement;
            this.Playlists = playlists;
        }

        public PlaylistInvolvement Involvement { get; private set; }

        public ListModel<Playlist> Playlists { get; private set; }
    }
}
