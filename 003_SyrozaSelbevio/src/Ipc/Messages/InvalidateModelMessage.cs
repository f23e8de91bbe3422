using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// The key of the model to drop from the cache, stored as a string.
    /// </summary>
    public class InvalidateModelMessage : Message
    {
        public InvalidateModelMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.InvalidateModel; } }

        public Syroza.Data.ObjectKey Key {
            get { return GetJsonData <string> ("Key"); }
            set { SetJsonData ("Key", ( string ) value); }
        }
    }
}
