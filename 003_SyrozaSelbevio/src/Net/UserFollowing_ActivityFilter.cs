/*
 * Activity filters for followed users; Active is 0 and the default.
 */
namespace Syroza.Selbevio.Net {
    public enum UserFollowing_ActivityFilter {
        Active,
        All,
        Inactive
    }
}
