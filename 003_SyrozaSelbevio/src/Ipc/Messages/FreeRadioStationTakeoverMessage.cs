/*
 * A takeover message whose payload is a source's key and its type, each kept as a JSON string
 * field, and whose Type is the FreeRadioStationTakeoverMessage id.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class FreeRadioStationTakeoverMessage : Message
    {
        public FreeRadioStationTakeoverMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.FreeRadioStationTakeoverMessage; } }

        /// <summary>
        /// Stored and read as a plain string, with no ObjectKey conversion.
        /// </summary>
        public string SourceKey {
            get { return GetJsonData <string> ("SourceKey"); }
            set { SetJsonData ("SourceKey", value); }
        }

        public string SourceType {
            get { return GetJsonData <string> ("SourceType"); }
            set { SetJsonData ("SourceType", value); }
        }
    }
}
