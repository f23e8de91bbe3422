using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// The live stream's key, stored as a string. Not a takeover message: the live player loads
    /// it and the main backend pauses.
    /// </summary>
    public class LivePlayerLoadStreamMessage : Message
    {
        public LivePlayerLoadStreamMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.LivePlayerLoadStreamMessage; } }

        public Syroza.Data.ObjectKey SourceKey {
            get { return GetJsonData <string> ("SourceKey"); }
            set { SetJsonData ("SourceKey", ( string ) value); }
        }
    }
}
