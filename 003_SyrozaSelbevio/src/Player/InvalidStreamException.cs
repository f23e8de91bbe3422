/*
 * Raised when the wrapped audio stream is null or disposed.
 */
namespace Syroza.Selbevio.Player {
    using System;

    public class InvalidStreamException : Exception
    {
        public InvalidStreamException(string message) : base(message) {}
    }
}
