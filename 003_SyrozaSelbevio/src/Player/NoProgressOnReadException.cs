/*
 * Exception type holding a message and nothing more.
 */
using System;

namespace Syroza.Selbevio.Player
{
    public class NoProgressOnReadException : Exception
    { 
        public NoProgressOnReadException(string message)
            : base(message)
        {
        }
    }
}
