/*
 * Prepares, steps, resets and finalizes SQLite statements through P/Invoke. Only Prepare checks
 * its result; the others return the raw Result for the caller to interpret.
 */
using System;
using System.Runtime.InteropServices;

namespace Sqlite
{
	public class DllImportStatement : IStatement
	{
		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_prepare_v2(IntPtr handle, IntPtr sql, int sqlLength, out IntPtr statementHandle, out IntPtr sqlUnusedTail);

		public IntPtr Prepare(IntPtr sqliteHandle, string sql)
		{
			IntPtr sqlBytesHandle;
			// Passing the byte length means SQLite does not need to scan for a terminator; SQLite
			// keeps no pointer to the SQL buffer, so it is freed once prepare returns.
			var sqlBytesLength = Platform.Native.Marshal.StringToHeap(sql, out sqlBytesHandle);

			IntPtr statementHandle;
			IntPtr sqlUnusedTail;
			// The unused tail is ignored, so only the first statement in the SQL text is compiled.
			var r = sqlite3_prepare_v2(sqliteHandle, sqlBytesHandle, sqlBytesLength, out statementHandle, out sqlUnusedTail);
			// Freed before the result check, so the buffer is released even when AssertOk fails.
			Platform.FreeHeap(sqlBytesHandle);
			Platform.Native.AssertOk(r);

			return statementHandle;
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_step(IntPtr statementHandle);

		public Result Step(IntPtr statementHandle)
		{
			return sqlite3_step(statementHandle);
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_reset(IntPtr statementHandle);

		public Result Reset(IntPtr statementHandle)
		{
			return sqlite3_reset(statementHandle);
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_finalize(IntPtr statementHandle);

		public Result Finalize(IntPtr statementHandle)
		{
			return sqlite3_finalize(statementHandle);
		}
	}
}
