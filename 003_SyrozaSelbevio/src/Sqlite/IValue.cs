/*
 * Reads a native value pointer as text.
 */
namespace Sqlite
{
    using System;

    public interface IValue
    {
        string Text(IntPtr value);
    }
}
