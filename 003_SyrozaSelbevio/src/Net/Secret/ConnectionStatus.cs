/*
 * Bit flags that combine, so one value can report several states: NetworkConnectionAvailable and
 * WifiConnectionAvailable together give 1 | 2 = 3.
 */
using System;

namespace Syroza.Selbevio.Net.Secret
{
    [Flags]
	public enum ConnectionStatus {
        None = 0,
        NetworkConnectionAvailable = 1 << 0,
        WifiConnectionAvailable = 1 << 1,
        SelbevioServiceMaintenanceMode = 1 << 2,
        ManuallyOffline = 1 << 3,
        SelbevioServiceAccessible = 1 << 4
    }
}
