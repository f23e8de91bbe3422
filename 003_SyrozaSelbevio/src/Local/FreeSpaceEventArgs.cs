/*
 * Event data holding a free-space status together with a free byte count, both set once in the
 * constructor.
 */
using System;

namespace Syroza.Selbevio.Local
{
    public class FreeSpaceEventArgs : EventArgs
    {
        public FreeSpaceEventArgs (FreeSpaceStatus status, long freeBytes)
        {
            Status = status;
            FreeBytes = freeBytes;
        }

        public FreeSpaceStatus Status { get; private set; }
        public long FreeBytes { get; private set; }
    }
}
