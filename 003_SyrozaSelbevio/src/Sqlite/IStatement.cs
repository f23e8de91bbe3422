/*
 * Runs a statement through its life on native handles: Prepare compiles SQL for a connection, Step
 * runs it, Reset rewinds it and Finalize releases it.
 */
namespace Sqlite
{
    using System;

    public interface IStatement
    {
        IntPtr Prepare(IntPtr dbHandle, string sql);

        Result Step(IntPtr statementHandle);
        Result Reset(IntPtr statementHandle);
        Result Finalize(IntPtr statementHandle);
    }
}
