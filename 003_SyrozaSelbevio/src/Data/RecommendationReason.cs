namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// Why an item was suggested.
    /// </summary>
    public enum RecommendationReason {
        FromTopCharts,
        FromConnectedService,
        FromArtist,
        FromFriends,
        FromDemographics,
        FromHistory // "Based on your music history"
    }
}
