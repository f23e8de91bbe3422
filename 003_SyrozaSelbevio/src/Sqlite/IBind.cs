/*
 * Binds values to a prepared statement's parameters by index, and each bind returns a Result code.
 * ParameterIndex finds the index for a named parameter, and ClearBindings resets every binding on
 * the statement.
 */
namespace Sqlite
{
    using System;

    public interface IBind
    {
        Result ClearBindings(IntPtr statementHandle);
        int ParameterIndex(IntPtr statementHandle, string name);
        
        Result Blob(IntPtr statementHandle, int parameterIndex, byte[] blob);
        Result Text(IntPtr statementHandle, int parameterIndex, string text);
        Result Int(IntPtr statementHandle, int parameterIndex, int value);
        Result Int64(IntPtr statementHandle, int parameterIndex, long value);
        Result Double(IntPtr statementHandle, int parameterIndex, double value);
        Result Null(IntPtr statementHandle, int parameterIndex);
    }
}
