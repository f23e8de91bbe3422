/*
 * Raised when a fixed-width read returns some, but too few, bytes.
 */
namespace Syroza.Selbevio.Player {
    using System;

    public class InsufficientBytesException : Exception
    {
        public InsufficientBytesException(string message) : base(message) {}
    }
}
