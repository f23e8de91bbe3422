/*
 * Message that carries a stream quality value as a JSON string under "Quality".
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class StreamQualityMessage : Message
    {
        public StreamQualityMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.StreamQualityMessage; } }  
        
        // Quality param
        public string Quality {
            get { return GetJsonData <string> ("Quality"); }
            set { SetJsonData ("Quality", value); }
        }
    }
}
