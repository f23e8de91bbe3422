/*
 * Message-only exception with no fields of its own.
 */
using System;

namespace Syroza.Selbevio.Player
{
	public class InvalidSourceException : Exception
	{
		public InvalidSourceException (string message) : base(message)
		{
		}
	}
}
