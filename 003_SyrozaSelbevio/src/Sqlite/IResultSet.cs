/*
 * Reads the current row of a stepped statement: the column count, column names and types, and a
 * typed getter for each column index.
 */
namespace Sqlite
{
    using System;

    public interface IResultSet
    {
        int ColumnCount(IntPtr statementHandle);

        string ColumnName(IntPtr statementHandle, int columnIndex);
        /// <summary>
        /// Gives the type of the value in this column of the current row, as a ColumnType code.
        /// </summary>
        ColumnType ColumnType(IntPtr statementHandle, int columnIndex);

        byte[] ColumnBlob(IntPtr statementHandle, int columnIndex);
        string ColumnText(IntPtr statementHandle, int columnIndex);

        int ColumnInt(IntPtr statementHandle, int columnIndex);
        Int64 ColumnInt64(IntPtr statementHandle, int columnIndex);
        double ColumnDouble (IntPtr statementHandle, int columnIndex);
    }
}
