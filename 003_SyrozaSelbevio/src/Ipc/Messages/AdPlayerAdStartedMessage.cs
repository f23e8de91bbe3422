/*
 * A message without a payload, recognised only by its AdPlayerAdStartedMessage Type code.
 */
namespace Syroza.Selbevio.Ipc.Messages
{
    public class AdPlayerAdStartedMessage : Message
    {
        public AdPlayerAdStartedMessage (string tag) : base (tag) {}

        public override int Type { get { return ( int ) MessageType.AdPlayerAdStartedMessage; } }
    }
}
