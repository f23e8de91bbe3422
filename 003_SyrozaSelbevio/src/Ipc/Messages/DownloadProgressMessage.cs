using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// The progress fraction is JSON and reads as 0 when absent.
    /// </summary>
    public sealed class DownloadProgressMessage : Message
    {
        public DownloadProgressMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.DownloadProgress; } }

        public double DownloadProgress {
            get { return GetJsonData <double> ("DownloadProgress"); }
            set { SetJsonData ("DownloadProgress", value); }
        }
    }
}
