namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// Outcome of one web service call: an exception on failure, and the server's numeric error code when it sent one.
    /// </summary>
    public abstract class SelbevioResultBase
    {
        ResponseCode server_response_code = ResponseCode.Undefined;

        public SelbevioServiceException Exception { get; set; }

        public bool Success {
            get { return Exception == null; }
        }

        public ResponseCode ServerResponseCode {
            get { return server_response_code; }
        }

        /// <summary>
        /// A message from the server meant for the user, when it sent one.
        /// </summary>
        public string UserFriendlyErrorMessage { get; set; }

        /// <summary>
        /// Reads the "code" field of an error body (numeric text); anything else leaves Undefined.
        /// </summary>
        public void ParseServerResponseCode (string code)
        {
            int value;
            server_response_code = int.TryParse (code, out value) ? (ResponseCode)value : ResponseCode.Undefined;
        }
    }
}
