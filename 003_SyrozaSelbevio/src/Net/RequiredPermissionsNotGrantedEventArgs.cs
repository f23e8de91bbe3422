/*
 * Event data listing the required permissions the user did not grant.
 */
using System;

namespace Syroza.Selbevio.Net
{
    public class RequiredPermissionsNotGrantedEventArgs : EventArgs
    {
        public string[] RequiredPermissionsNotGranted;
    }
}
