/*
 * Passes the name of the service a picture came from.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
    public delegate void ProfilePictureImportedHandler(String service);
}
