/*
 * Exception type that adds nothing beyond its message.
 */
using System;

namespace Syroza.Selbevio.Player
{
    public class MediaParseException : Exception
    {
        public MediaParseException(string message)
            : base(message)
        {

        }
    }
}
