using System;

namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// An event fired when the user has logged-in to facebook.
    /// </summary>
    public class FacebookLoggedInEventArgs : EventArgs
    {
        /// <summary>
        /// Token received from the Facebook login.
        /// </summary>
        public string AccessToken { get; set; }
    }
}
