/*
 * Carries the previous and current connection status for a change event; only this assembly can
 * create it, and others can only read both values.
 */
using System;

using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Net.Secret
{
    public sealed class ConnectionStatusArgs : EventArgs
    {
        internal ConnectionStatusArgs (ConnectionStatus previousStatus, ConnectionStatus status)
        {
            PreviousStatus = previousStatus;
            CurrentStatus = status;
        }
        
        public ConnectionStatus PreviousStatus { get; private set; }
        public ConnectionStatus CurrentStatus { get; private set; }
    }
}
