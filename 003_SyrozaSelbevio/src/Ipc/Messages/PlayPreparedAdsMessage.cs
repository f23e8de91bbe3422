/*
 * Message with no payload beyond the sender; the constructor's tag is passed through as that
 * sender.
 */
namespace Syroza.Selbevio.Ipc.Messages
{
    public class PlayPreparedAdsMessage : Message
    {
        public PlayPreparedAdsMessage (string tag) : base (tag) {}
        
        public override int Type { get { return ( int ) MessageType.PlayPreparedAdsMessage; } }  
    }
}
