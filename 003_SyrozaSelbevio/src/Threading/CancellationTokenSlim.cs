/*
 * A one-way cancellation flag: Cancel sets a volatile bool that IsCancellationRequested reads, and
 * nothing clears it.
 */
namespace Syroza.Selbevio.Threading
{
    public class CancellationTokenSlim : Hyena.ICancelable
    {
        private volatile bool cancelled;

        public CancellationTokenSlim()
        {
        }

        public bool IsCancellationRequested { get { return cancelled; } }

        public void Cancel()
        {
            cancelled = true;
        }
    }
}
