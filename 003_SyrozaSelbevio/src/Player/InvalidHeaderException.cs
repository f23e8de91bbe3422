/*
 * Exception type carrying only a message, with no extra data.
 */
using System;

namespace Syroza.Selbevio.Player
{
    public class InvalidHeaderException : Exception
    {
        public InvalidHeaderException(string message)
            : base(message)
        {

        }
    }
}
