/*
 * Event data for a session status change; both statuses are set after construction.
 */
using System;

namespace Syroza.Selbevio.Net.Secret
{
    public class SessionStatusArgs : EventArgs
    {
        public SessionStatusArgs()
        {
        }

        public SessionStatus OldStatus { get; set; }
        public SessionStatus NewStatus { get; set; }
    }
}
