namespace Sqlite {
	public sealed class SqliteException : System.Exception {
		/// <summary>
		/// Builds the message with string.Format, so any braces in the message must follow
		/// composite format rules; Result stays null.
		/// </summary>
		internal
		SqliteException (string message, params object[] args)
		: base (string.Format (message, args))
		{
		}

		internal
		SqliteException (SqliteConnection connection)
		: base (string.Format ("SQLite error: {0} {1}", connection.LastErrorMessage, LastSql))
		{
		}

		/// <summary>
		/// The message shows the result code twice, as its enum name and as its integer value.
		/// </summary>
		internal
		SqliteException (Result result)
		: base (string.Format ("SQLite error: {0} ({1}) {2}", result, (int)result, LastSql))
		{
			Result = result;
		}

		internal
		SqliteException (SqliteConnection connection, Result result)
		: base (string.Format ("SQLite error: {0} ({1}): {2} {3}", result, (int)result, connection.LastErrorMessage, LastSql))
		{
			Result = result;
		}

		/// <summary>
		/// Reads the error text straight from the native handle, for when no SqliteConnection
		/// object is at hand.
		/// </summary>
		internal
		SqliteException (System.IntPtr sqliteHandle, Result result)
		: base (string.Format ("SQLite error: {0} ({1}): {2} {3}", result, (int)result, Sqlite.Platform.Native.Connection.ErrorMessage (sqliteHandle), LastSql))
		{
			Result = result;
		}

		internal
		SqliteException (SqliteConnection connection, Result expectedResult, Result result)
		: base (string.Format ("SQLite error: {0} ({1}), expected {2} ({3}): {4} {5}", result, (int)result, expectedResult, (int)expectedResult, connection.LastErrorMessage, LastSql))
		{
			Result = result;
			ExpectedResult = expectedResult;
		}

		/// <summary>
		/// Null when built from a plain message or from a connection alone.
		/// </summary>
		public Result? Result { get; private set; }
		public Result? ExpectedResult { get; private set; }

		/// <summary>
		/// Read while the exception is being built, so it captures the last command text current at
		/// that moment; every constructor except the format-string one appends it.
		/// </summary>
		private static string
		LastSql {
			get { return string.Format ("(Last SQL: [{0}])", SqliteCommand.LastExecutedCommandText); }
		}
	}
}
