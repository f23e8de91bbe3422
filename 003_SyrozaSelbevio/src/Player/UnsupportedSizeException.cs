/*
 * Raised when a primitive read width is not one to four bytes.
 */
namespace Syroza.Selbevio.Player {
    using System;

    public class UnsupportedSizeException : Exception
    {
        public UnsupportedSizeException(string message) : base(message) {}
    }
}
