/*
 * Message that carries a segment type and its data as two JSON strings; the content of both is
 * opaque here.
 */
namespace Syroza.Selbevio.Ipc.Messages
{
    public class SegmentIOMessage : Message
    {
        public SegmentIOMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.SegmentIOMessage; } }
        
        public string SegmentType {
            get { return GetJsonData <string> ("SegmentType"); }
            set { SetJsonData ("SegmentType", value); }
        }
        
        public string SegmentData {
            get { return GetJsonData <string> ("SegmentData"); }
            set { SetJsonData ("SegmentData", value); }
        }
    }
}
