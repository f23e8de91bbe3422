/*
 * Disabled is 0, WifiOnly 1 and Always 2, the same numbers as AutoSyncSetting.
 */
namespace Syroza.Selbevio.Player
{
    public enum HighQualityStreamSetting
    {
        Disabled = 0,
        WifiOnly,
        Always
    }
}
