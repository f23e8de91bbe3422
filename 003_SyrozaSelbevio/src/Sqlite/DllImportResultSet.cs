/*
 * Reads column metadata and values from a stepped SQLite statement through P/Invoke, and
 * DllImportValue reads text from a native value. Native pointers are copied right away into
 * managed strings or arrays, because SQLite may invalidate them on the next step or reset. A null
 * pointer comes back as null. String decoding goes through the platform helper on Amazon devices
 * and uses ANSI or UTF-8 elsewhere.
 */
using System;
using System.Runtime.InteropServices;

namespace Sqlite
{
	public class DllImportResultSet : IResultSet
	{
		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern int sqlite3_column_count (IntPtr statementHandle);

		public int ColumnCount(IntPtr statementHandle) {
			return sqlite3_column_count(statementHandle);
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern IntPtr sqlite3_column_name (IntPtr statementHandle, int columnIndex);

		public string ColumnName(IntPtr statementHandle, int columnIndex) {
			var ptr = sqlite3_column_name(statementHandle, columnIndex);
			if (ptr == IntPtr.Zero)
				return null;
			if (AmazonVerifier.IsAmazon)
				return Platform.Native.Marshal.PtrToString(ptr);
			return Marshal.PtrToStringAnsi(ptr);
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern ColumnType sqlite3_column_type(IntPtr statementHandle, int columnIndex);

		public ColumnType ColumnType(IntPtr statementHandle, int columnIndex) {
			return sqlite3_column_type(statementHandle, columnIndex);
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern int sqlite3_column_bytes(IntPtr statementHandle, int columnIndex);

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern IntPtr sqlite3_column_blob(IntPtr statementHandle, int columnIndex);

		/// <summary>
		/// The pointer is fetched before the byte count, the order SQLite requires. SQLite returns
		/// a null pointer for a zero-length blob, so that case yields null rather than an empty
		/// array.
		/// </summary>
		public byte[] ColumnBlob(IntPtr statementHandle, int columnIndex) {
			var ptr = sqlite3_column_blob(statementHandle, columnIndex);
			if (ptr == IntPtr.Zero)
				return null;
			var count = sqlite3_column_bytes(statementHandle, columnIndex);
			var b = new byte[count];
			if (b.Length > 0)
				Marshal.Copy(ptr, b, 0, b.Length);
			return b;
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern IntPtr sqlite3_column_text(IntPtr statementHandle, int columnIndex);

		/// <summary>
		/// Off Amazon devices, exactly the reported byte count is decoded as UTF-8, so the text
		/// does not depend on a terminator.
		/// </summary>
		public string ColumnText(IntPtr statementHandle, int columnIndex) {
			var ptr = sqlite3_column_text(statementHandle, columnIndex);
			if (AmazonVerifier.IsAmazon)
				return ptr == IntPtr.Zero ? null : Platform.Native.Marshal.PtrToString(ptr);
			if (ptr == IntPtr.Zero)
				return null;
			// Asked for after sqlite3_column_text, so the count measures the UTF-8 form just
			// produced.
			var count = sqlite3_column_bytes(statementHandle, columnIndex);
			var b = new byte[count];
			if (b.Length > 0)
				Marshal.Copy(ptr, b, 0, b.Length);
			return System.Text.Encoding.UTF8.GetString(b);
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern int sqlite3_column_int(IntPtr statementHandle, int columnIndex);

		public int ColumnInt(IntPtr statementHandle, int columnIndex) {
			return sqlite3_column_int(statementHandle, columnIndex);
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern long sqlite3_column_int64(IntPtr statementHandle, int columnIndex);

		public long ColumnInt64(IntPtr statementHandle, int columnIndex) {
			return sqlite3_column_int64(statementHandle, columnIndex);
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern double sqlite3_column_double(IntPtr statementHandle, int columnIndex);

		public double ColumnDouble(IntPtr statementHandle, int columnIndex) {
			return sqlite3_column_double(statementHandle, columnIndex);
		}
	}

	class DllImportValue : IValue
	{
		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern IntPtr sqlite3_value_text(IntPtr sqlite3Value);

		public string Text(IntPtr value) {
			var ptr = sqlite3_value_text(value);
			if (AmazonVerifier.IsAmazon)
				return ptr == IntPtr.Zero ? null : Platform.Native.Marshal.PtrToString(ptr);
			// Unlike ColumnText, this path reads a terminated ANSI string rather than decoding
			// UTF-8 bytes.
			return ptr == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(ptr);
		}
	}
}
