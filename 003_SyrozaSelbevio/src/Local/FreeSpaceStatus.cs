/*
 * Free-space states, from NotChecked at 0, the default, through Recovered at 4.
 */
namespace Syroza.Selbevio.Local
{
    public enum FreeSpaceStatus
    {
        NotChecked,
        StillSufficient,
        Low,
        Out,
        Recovered,
    }
}
