namespace Syroza.Selbevio.Net.Secret
{
    /// <summary>
    /// Drops the web service's cached lists when the user signs out, so the next user never sees
    /// them.
    /// </summary>
    public class RequestCacheMonitor
    {
        public RequestCacheMonitor ()
        {
            Session.Deauthenticated += (sender, args) => SelbevioServices.WebService.ClearCacheItems ();
        }
    }
}
