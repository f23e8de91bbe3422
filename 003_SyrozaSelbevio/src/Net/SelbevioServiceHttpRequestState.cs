using Hyena.Net;

namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// A request state that remembers which API method it carries, so a reply can be told apart
    /// by method (see SelbevioService.OnAfterPerformHttp).
    /// </summary>
    public class SelbevioServiceHttpRequestState : MemoryHttpRequestState
    {
        public string ApiMethod { get; set; }
    }
}
