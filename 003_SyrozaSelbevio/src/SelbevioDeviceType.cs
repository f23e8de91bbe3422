/*
 * Client device kinds; Unknown is 0 and is the default.
 */
namespace Syroza.Selbevio
{
    public enum SelbevioDeviceType
    {
        Unknown,
        BlackBerry,
        iPhone,
        Android,
        Sonos,
        WindowsPhone,
        Roku,
        iPad
    }
}
