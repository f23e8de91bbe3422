/*
 * Message with no payload beyond its tag, identified by type number 51.
 */
namespace Syroza.Selbevio.Ipc.Messages
{
    public class PlayerEndOfSourceMessage : Message
    {
        public PlayerEndOfSourceMessage(string tag) : base(tag)
        {
        }

        public override int Type
        {
            get
            {
                return 51;
            }
        }
    }
}
