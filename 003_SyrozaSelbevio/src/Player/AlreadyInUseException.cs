/*
 * Signals an attempt to claim a media source already claimed.
 */
namespace Syroza.Selbevio.Player {
    using System;

    public class AlreadyInUseException : Exception
    {
        public AlreadyInUseException(string message) : base(message) {}
    }
}
