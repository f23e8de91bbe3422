/*
 * A message without a payload; receivers recognise it by its Type code.
 */
namespace Syroza.Selbevio.Ipc.Messages
{
    public class ADMSMessage : Message
    {
        public ADMSMessage (string tag) : base (tag) {}

        public override int Type { get { return ( int ) MessageType.ADMSMessage; } }
    }
}
