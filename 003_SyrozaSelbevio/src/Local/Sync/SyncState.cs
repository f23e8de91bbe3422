/*
 * Disabled aliases Unavailable at 0, so the two compare equal.
 */
namespace Syroza.Selbevio.Local.Sync
{
    public enum SyncState
    {
        Unavailable,
        Idle,
        Waiting,
        GettingModels,
        Syncing,
        Stopping,
        Disabled = Unavailable
    }
}
