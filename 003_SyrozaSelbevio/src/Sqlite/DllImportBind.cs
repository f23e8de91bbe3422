/*
 * Binds parameter values to prepared SQLite statements through P/Invoke. Numbers and NULL pass
 * straight through. Names, text and blobs are first copied to native heap memory. Ownership of a
 * text or blob copy passes to SQLite, which releases it through the FreeHeap delegate, while a
 * parameter-name copy is freed as soon as the lookup returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Sqlite
{
	class DllImportBind : IBind
	{
		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_clear_bindings(IntPtr statementHandle);

		public Result ClearBindings(IntPtr statementHandle)
		{
			return sqlite3_clear_bindings(statementHandle);
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern int sqlite3_bind_parameter_index(IntPtr statementHandle, IntPtr name);

		/// <summary>
		/// SQLite returns 0 when no parameter has this name.
		/// </summary>
		public int ParameterIndex(IntPtr statementHandle, string name)
		{
			IntPtr stringHandle = IntPtr.Zero;
			try
			{
				stringHandle = Platform.Native.Marshal.StringToHeap(name);
				return sqlite3_bind_parameter_index(statementHandle, stringHandle);
			}
			finally
			{
				if (stringHandle != IntPtr.Zero)
					Platform.FreeHeap(stringHandle);
			}
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_bind_blob(IntPtr statementHandle, int parameterIndex, IntPtr blob, int blobLength, FreeCallback free);

		/// <summary>
		/// Kept in a static field so the delegate stays reachable for as long as SQLite holds its
		/// native function pointer; a per-call delegate could be garbage-collected before SQLite
		/// invokes it.
		/// </summary>
		static FreeCallback blobFreeCallback = Platform.FreeHeap;
		public Result Blob(IntPtr statementHandle, int parameterIndex, byte[] blob)
		{
			var blobPtr = Platform.Native.Marshal.AllocHeap(blob.Length);
			Marshal.Copy(blob, 0, blobPtr, blob.Length);
			// No free happens here; SQLite calls blobFreeCallback on the copy once it no longer
			// needs the value.
			return sqlite3_bind_blob(statementHandle, parameterIndex, blobPtr, blob.Length, blobFreeCallback);
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_bind_text(IntPtr statementHandle, int parameterIndex, IntPtr text, int textLength, FreeCallback free);

		static FreeCallback textFreeCallback = Platform.FreeHeap;
		public Result Text(IntPtr statementHandle, int parameterIndex, string text)
		{
			IntPtr strMemHandle;
			// The returned byte length is passed as textLength, so SQLite reads exactly that many
			// bytes instead of looking for a terminator.
			var strLen = Platform.Native.Marshal.StringToHeap(text, out strMemHandle);
			return sqlite3_bind_text(statementHandle, parameterIndex, strMemHandle, strLen, textFreeCallback);
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_bind_int(IntPtr statementHandle, int parameterIndex, int value);

		/// <summary>
		/// SQLite parameter indexes start at 1, not 0.
		/// </summary>
		public Result Int(IntPtr statementHandle, int parameterIndex, int value)
		{
			return sqlite3_bind_int(statementHandle, parameterIndex, value);
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_bind_int64(IntPtr statementHandle, int parameterIndex, long value);

		public Result Int64(IntPtr statementHandle, int parameterIndex, long value)
		{
			return sqlite3_bind_int64(statementHandle, parameterIndex, value);
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_bind_double(IntPtr statementHandle, int parameterIndex, double value);

		public Result Double(IntPtr statementHandle, int parameterIndex, double value)
		{
			return sqlite3_bind_double(statementHandle, parameterIndex, value);
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_bind_null(IntPtr statementHandle, int parameterIndex);

		public Result Null(IntPtr statementHandle, int parameterIndex)
		{
			return sqlite3_bind_null(statementHandle, parameterIndex);
		}
	}
}
