namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// Unknown is the default when the field is missing.
    /// </summary>
    public enum PlaylistInvolvement
    {
        Unknown,    // Default if not present...
        Owned,
        Subscribed, // aka "Following"
        Collaborated
    }

    public enum PlaylistCollaboration
    {
        None,
        AllUsers,
        Followed
    }
}
