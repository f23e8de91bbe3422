/*
 * Event data telling whether a Facebook auth click means signing in.
 */
using System;
namespace Syroza.Selbevio.Net
{
    public class FacebookAuthClickedEventArgs: EventArgs
    {
        public bool IsSigningIn { get; set; }
    }    
}
