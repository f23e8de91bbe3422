/*
 * Top-level sections that car-mode navigation can switch between.
 */
namespace Syroza.Selbevio.Data
{
    public enum AutomotiveNavigationSection
    {
        Home,
        Collection,
        Browse,
        NowPlaying
    }
}
