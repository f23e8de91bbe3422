/*
 * Badge kinds, each tagged with its string form; None maps to an empty string.
 */
namespace Syroza.Selbevio.Data {
    using Syroza.Selbevio.Util;

    public enum BadgeType {
        [StringValue("exclusive")]
        Exclusive,
        [StringValue("exclusive-tracks")]
        ExclusiveTracks,
        [StringValue("live")]
        Live,
        [StringValue("")]
        None
    }
}
