/*
 * Gives object-database errors their own exception type, whose message is built with string.Format
 * from a template and arguments.
 */
using System;

namespace Syroza.Selbevio.Local.Bson
{
	public sealed class BsonObjectDatabaseException : Exception
	{
		internal BsonObjectDatabaseException(Exception innerException, string message, params object[] args)
			: base(string.Format(message, args), innerException)
		{
		}

		internal BsonObjectDatabaseException(string message, params object[] args)
			: base(string.Format(message, args))
		{
		}
	}
}
