/*
 * Single entry point to the native database layer. It groups the core, connection, statement,
 * result-set, bind, backup and marshalling interfaces. AssertOk checks a Result code, either alone
 * or with a connection handle.
 */
namespace Sqlite
{
    using System;

    public interface INative
    {
        void AssertOk(Result result);
        void AssertOk(IntPtr dbHandle, Result result);

        ICore Core { get; }
        IConnection Connection { get; }
        IStatement Statement { get; }
        IResultSet ResultSet { get; }
        IBind Bind { get; }
        IBackup Backup { get; }

        bool CanUseIndex { get;  }

        IMarshal Marshal { get; }
    }
}
