/*
 * Message that carries a source key and a station key as plain JSON strings. It derives directly
 * from Message, not from TakeOverMasterMessage, and does not convert the values to ObjectKey.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class SelbevioSelectStationTakeoverMessage : Message
    {
        public SelbevioSelectStationTakeoverMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.SelbevioSelectStationTakeoverMessage; } }
        
        // SourceKey param
        public string SourceKey {
            get { return GetJsonData <string> ("SourceKey"); }
            set { SetJsonData ("SourceKey", value); }
        }
        
        // StationKey param
        public string StationKey {
            get { return GetJsonData <string> ("StationKey"); }
            set { SetJsonData ("StationKey", value); }
        }  
    }
}
