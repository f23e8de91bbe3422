/*
 * Exposes the native library's version as a number and as a string.
 */
using System;
using Syroza.Selbevio.Data.Updates;

namespace Sqlite
{
    public interface ICore
    {
        int VersionNumber { get; }
        string Version { get; }
    }
}
