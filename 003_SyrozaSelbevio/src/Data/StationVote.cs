/*
 * Enums for a station vote, an attribution source kind and an attribution image shape.
 */
namespace Syroza.Selbevio.Data {
    public enum StationVote {
        Skip,
        Favorite,
        Ban
    }

    public enum StationAttributionSourceType {
        None,
        BandPage,
        WebServices
    }

    public enum StationAttributionSourceSize {
        Square,
        Rectangle
    }
}
