/*
 * Sort orders for a user's followers; DateAdded is 0.
 */
namespace Syroza.Selbevio.Net {
    public enum UserFollowers_Sort {
        DateAdded,
        Name
    }
}
