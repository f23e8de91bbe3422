/*
 * Sort orders for followed users; DateAdded is 0 and Recent is 2.
 */
namespace Syroza.Selbevio.Net {
    public enum UserFollowing_Sort {
        DateAdded,
        Name,
        Recent
    }
}
