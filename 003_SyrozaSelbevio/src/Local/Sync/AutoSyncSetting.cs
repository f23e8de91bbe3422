/*
 * None aliases Disabled at 0; WifiOnly is 1 and Always is 2.
 */
namespace Syroza.Selbevio.Local.Sync
{
    public enum AutoSyncSetting
    {
        Disabled = 0,
        WifiOnly,
        Always,
        None = Disabled
    }
}
