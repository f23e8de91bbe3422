/*
 * A message without a payload; receivers tell it apart only by its AdPlayerAdFinishedMessage Type
 * code.
 */
namespace Syroza.Selbevio.Ipc.Messages
{
    public class AdPlayerAdFinishedMessage : Message
    {
        public AdPlayerAdFinishedMessage (string tag) : base (tag) {}

        public override int Type { get { return ( int ) MessageType.AdPlayerAdFinishedMessage; } }
    }
}
