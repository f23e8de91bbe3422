/*
 * New-release time spans; Thisweek is 0 and Twoweeks is last at 3.
 */
namespace Syroza.Selbevio.Net {
    public enum GetNewReleases_Time {
        Thisweek,
        Overview,
        Lastweek,
        Twoweeks
    }
}
