namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// Unspecified is the default value; the comments give the name each type has in the app.
    /// </summary>
    public enum EditorialCollectionType
    {
        Unspecified,
        NewMusicHighlights,     /* aka the new "New Music" */
        SelbevioSession,            /* aka "Sessions" */
        ArtistToWatch,          /* aka "Artists to watch" */
        SelbevioRecommendsStations,
        InfluencerPlaylist,
        SelbevioExclusive,          /* i.e. "Exclusives" page on /Browse/New */
        NewMusicWeeklyPlaylist, /* aka "New Music Weekly" */
        SelbevioRecommendsPlaylist, /* aka "Staff Favorites" */
        Topic,                  /* a "Topic" */
    }
}
