/*
 * One-call contract to attempt a cache trim; it returns nothing.
 */
namespace Syroza.Selbevio.Local.Sqlite
{
    public interface IDatabaseTrimMonitor
    {
        void TryTrimCache ();
    }
}
