/*
 * Reasons sync is held back; None is 0 and the default, and Migrating is 9.
 */
namespace Syroza.Selbevio.Local.Sync
{
    public enum SyncPreventedReason
    {
        None,
        Paused,
        NeedsWiFi,
        NotConnected,
        Disabled,
        NoStorage,
        StorageFull,
        Playing,
        NotReady,
        Migrating
    }
}
