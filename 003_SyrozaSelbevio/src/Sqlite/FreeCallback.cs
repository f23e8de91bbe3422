/*
 * Delegate for a callback that receives a native memory pointer to release.
 */
namespace Sqlite
{
    using System;

    public delegate void FreeCallback(IntPtr memory);
}
