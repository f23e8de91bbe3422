/*
 * Empty base class that marks which message types take over the master role.
 */
namespace Syroza.Selbevio.Ipc.Messages
{
    public abstract class TakeOverMasterMessage : Message
    {
        public TakeOverMasterMessage (string sender) : base (sender) {}
    }
}
