namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// Recommendation rows; each comment gives the title shown for that row.
    /// </summary>
    public enum RecommendationModule {
        Albums, // Recommended Albums
        Playlists, // Recommended Playlists
        Stations, // Recommended Stations
        ListenedToAlbum, // New Music From [Album name] || #1 Song from your album of the day
        NewReleases, // New Music This Week
        Promoted, // Recommended for You
        Seasonal, // aka "Featured"
        ArtistFromListenedToArtist, // New From Artists You Love
        GenreFromListenedToArtist, // [Genre Name] Artists You Love
    }
}
