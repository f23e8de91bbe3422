namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// Signal-only; the user's library changed in another process.
    /// </summary>
    public class LibraryChangedMessage : Message
    {
        public LibraryChangedMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.LibraryChanged; } }
    }
}
