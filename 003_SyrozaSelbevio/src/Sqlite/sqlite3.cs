/*
 * Runs SQL against the native SQLite library through Platform.Native and converts values between
 * .NET types and SQLite storage classes in both directions. A SqliteConnection opens a database
 * handle and creates SqliteCommand objects. A command compiles its SQL for each run, or once when
 * IsPrepared. It binds dictionary parameters by name, then either steps once for a scalar or row
 * count, or hands the statement to a SqliteDataReader that steps row by row. DateTime and TimeSpan
 * travel as ticks, bool as 0/1, and Guid and Uri as text; SqliteTypeConverter's shared map is the
 * fallback for other types. One-shot statements are finalized after their single use or by the
 * reader's Dispose, while a prepared command keeps its statement until its own Dispose.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

#region SQLite.cs

namespace Sqlite
{
    /// <summary>
    /// A SQL statement that is executed against a <see cref="SqliteConnection"/>.
    /// </summary>
    public sealed class SqliteCommand : IDisposable
    {
        /// <summary>
        /// The connection whose handle compiles the statement and whose Assert methods turn native
        /// result codes into SqliteException.
        /// </summary>
        private SqliteConnection connection;
        
        /// <summary>
        /// Holds a compiled statement only when IsPrepared; it stays IntPtr.Zero for one-shot
        /// commands, which is what Finalize and Dispose test to decide who releases a statement.
        /// </summary>
        private IntPtr prepared_statement;
        
        /// <summary>
        /// If command is not prepared, instantiate a command based on the connection and SQL
        /// </summary>
        public SqliteCommand(SqliteConnection connection, bool isPrepared, string commandText, IDictionary<string, object> parameters = null)
        {
            this.connection = connection;
            CommandText = commandText;
            IsPrepared = isPrepared;
            Parameters = parameters;
        }

        /// <summary>
        /// Shared by every command on every connection, and updated only when SQL is compiled, not
        /// when a prepared statement is reused.
        /// </summary>
        public static string LastExecutedCommandText
        {
            get;
            private set;
        }
        
        /// <summary>
        /// The SQL statement.
        /// </summary>
        public string CommandText
        {
            get;
            set;
        }
        
        /// <summary>
        /// The named parameters associated with this statement.
        /// </summary>
        public IDictionary<string, object> Parameters
        {
            get;
            set;
        }

        /// <summary>
        /// If <c>true</c>, only a single statement will be compiled and can be executed multiple times.
        /// </summary>
        /// <remarks>
        /// If <c>false</c>, the statement will be prepared every time it's executed.
        /// </remarks>
        public bool IsPrepared
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="Sqlite.SqliteCommand"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="Sqlite.SqliteCommand"/>.</returns>
        public override string ToString()
        {
            // Example: CommandText "SELECT 1" with parameters {id: 5} gives "CommandText=[SELECT
            // 1], Parameters=[id:'5', ]"; without parameters the bracketed list is left out.
            var text = new System.Text.StringBuilder();
            text.AppendFormat("CommandText=[{0}]", CommandText);
            if(Parameters != null)
            {
                text.Append(", Parameters=[");
                foreach (var parameter in Parameters)
                {
                    text.AppendFormat("{0}:'{1}', ", parameter.Key, parameter.Value);
                }
                text.Append(']');
            }
            return text.ToString();
        }

        public void Dispose()
        {
            // Only a prepared command owns a statement here; one-shot statements are finalized
            // after each execution or by their reader. Zeroing the field makes a second Dispose a
            // no-op.
            if(IsPrepared && prepared_statement != IntPtr.Zero)
            {
                Platform.Native.Statement.Finalize(prepared_statement);
                prepared_statement = IntPtr.Zero;
            }
        }
       
        /// <summary>
        /// Execute the statement, ignoring any returned values.
        /// </summary>
        /// <returns>Number of rows modified</returns>
        public int ExecuteNonQuery()
        {
            var statement = PrepareAndBind();
            
            // One step is enough because any result rows are not read; the statement is finalized
            // before the result check, so a failing step does not leave a one-shot statement
            // allocated.
            var result = Platform.Native.Statement.Step(statement);
            
            Finalize(statement);
            
            connection.Assert(Result.Done, result);
            
            // The count is read from the connection, not the statement, so it reports the rows
            // touched by the latest write on that handle.
            return Platform.Native.Connection.Changes(connection.Handle);
        }
        
        /// <summary>
        /// Executes the statement and returns the first or default column of the first result.
        /// </summary>
        public T ExecuteScalar<T>()
        {
            // No row or a NULL column gives null, which becomes default(T), e.g. 0 for int;
            // otherwise the boxed value is cast directly, so T must match the type ReadColumn
            // produces.
            var result = ExecuteScalar(typeof(T));
            
            return result == null ? default(T) : (T)result;
        }

        /// <summary>
        /// Executes the statement and returns the first or default column of the first result.
        /// </summary>
        public object ExecuteScalar(Type resultType = null)
        {
            var statement = PrepareAndBind();

            var original = Platform.Native.Statement.Step(statement);

            try
            {
                // The step code is reduced to its base code before testing for a row; a code that
                // is neither a row nor Done reaches Assert with Row expected, which raises the
                // connection's error.
                if (ExtendedResult.ToBaseResult(original) == Result.Row)
                {
                    return SqliteDataReader.ReadColumn(statement, 0, resultType);
                }

                if (original != Result.Done)
                {
                    connection.Assert(Result.Row, original);
                }

                return null;
            }
            finally
            {
                // Runs on every path, including when ReadColumn throws, so a one-shot statement is
                // released while a prepared one is kept.
                Finalize(statement);
            }

        }
        
        /// <summary>
        /// Begins executing the statement, returns a SqliteDataReader to enumerate the results of the query.
        /// </summary>
        public SqliteDataReader ExecuteReader()
        {
            // Ownership of a one-shot statement passes to the reader, which finalizes it in
            // Dispose; until the reader is disposed the statement stays allocated.
            return new SqliteDataReader(this, PrepareAndBind(), false);
        }
        
        /// <summary>
        /// Begins executing the statement, returns a SqliteDataReader to enumerate the 
        /// results of the query. You can Wait until the SqliteDataReader is Disposed.
        /// </summary>
        public SqliteDataReader ExecuteWaitableReader()
        {
            // The reader gets a ManualResetEvent, so another thread can block in WaitUntilDisposed
            // until this reader is disposed.
            return new SqliteDataReader(this, PrepareAndBind(), true);
        }
        
        void Finalize(IntPtr statement)
        {
            // For a one-shot command prepared_statement is IntPtr.Zero, so this releases the
            // statement just compiled; a prepared command's kept statement is never finalized
            // here.
            if(!IsPrepared && statement != prepared_statement)
            {
                Platform.Native.Statement.Finalize(statement);
            }
        }

        IntPtr Prepare()
        {
            // Reuse path: old bindings are cleared and the statement is reset to its start before
            // new values are bound, so each run begins from the first row with no values left over
            // from the last one.
            if(IsPrepared && prepared_statement != IntPtr.Zero)
            {
                Platform.Native.Bind.ClearBindings(prepared_statement);
                
                connection.AssertOk(Platform.Native.Statement.Reset(prepared_statement));
                
                // Fires on both the reuse and the compile path, so subscribers see every
                // execution, not only compiles.
                connection.OnCommandPrepared(this);
                
                return prepared_statement;
            }
            
            LastExecutedCommandText = CommandText;
            
            var statement = Platform.Native.Statement.Prepare(connection.Handle, CommandText);
            
            // A prepared command stores this first compiled statement for every later call; a
            // one-shot command hands it back for a single use.
            if(IsPrepared)
            {
                prepared_statement = statement;
            }

            connection.OnCommandPrepared(this);

            return statement;
        }
        
        IntPtr PrepareAndBind()
        {
            var statement = Prepare();

            // With no parameter dictionary nothing is bound, so placeholders in the SQL keep
            // SQLite's NULL default.
            if(Parameters != null)
            {
                Bind(statement);
            }
            
            return statement;
        }
        
        /// <summary>
        /// Bind member values to the appropriately named parameter.
        /// </summary>
        void Bind(IntPtr statement)
        {
            // Keys are written without a prefix; each is looked up as ":key", then "@key", then
            // "$key", and the first the statement knows wins. Example: key "id" against "WHERE id
            // = @id" misses ":id", then finds "@id".
            foreach(KeyValuePair<string, object> pair in Parameters)
            {
                var index = 0;
                
                foreach(var prefix in new[]{':', '@', '$'})
                {
                    index = Platform.Native.Bind.ParameterIndex(statement, prefix + pair.Key);
                    
                    if(index > 0)
                        break;
                }

                // The native lookup gives a non-positive index for a name the SQL does not
                // contain, so a key with no matching placeholder throws instead of being skipped.
                if(index <= 0)
                {
                    throw new SqliteException("Could not locate named parameter '{0}' in statement: '{1}'", pair.Key, CommandText);
                }
                
                Bind(statement, index, pair.Value);
            }
        }

        /// <summary>
        /// Binds an individual parameter value to the prepared SQL statement.
        /// </summary>
        void Bind(IntPtr statement, int index, object value)
        {
            // Stays Ok in the enum branch, whose recursive call already checked its own bind, so
            // the final AssertOk passes there.
            var result = Result.Ok;
            Type type = null;
            if (value != null)
                type = value.GetType();

            // Branches are tested in order; null comes first because type is null then and the
            // enum test further down reads it.
            if( value == null )
            {
                result = Platform.Native.Bind.Null(statement, index);
            }
            else if( value is string )
            {
                result = Platform.Native.Bind.Text(statement, index, (string)value);
            }
            else if( value is SByte )
            {
                result = Platform.Native.Bind.Int(statement, index, (SByte)value);
            }
            else if( value is Byte )
            {
                result = Platform.Native.Bind.Int(statement, index, (Byte)value);
            }
            else if( value is Int16 )
            {
                result = Platform.Native.Bind.Int(statement, index, (Int16)value);
            }
            else if( value is UInt16 )
            {
                result = Platform.Native.Bind.Int(statement, index, (UInt16)value);
            }
            else if( value is Int32 )
            {
                result = Platform.Native.Bind.Int(statement, index, (Int32)value);
            }
            else if( value is UInt32 )
            {
                // In an unchecked context the cast keeps the bits, so values above Int32.MaxValue
                // bind as negatives: 4294967295 is stored as -1, and the UInt32 case in ReadColumn
                // casts it back.
                result = Platform.Native.Bind.Int(statement, index, (Int32)(UInt32)value);
            }
            else if( value is Int64 )
            {
                result = Platform.Native.Bind.Int64(statement, index, (Int64)value);
            }
            else if( value is UInt64 )
            {
                // The same bit reinterpretation for 64-bit values: UInt64.MaxValue is stored as
                // -1.
                result = Platform.Native.Bind.Int64(statement, index, (Int64)(UInt64)value);
            }
            else if( value is Single)
            {
                // Single is widened to double; ReadColumn narrows it back for a Single target.
                result = Platform.Native.Bind.Double(statement, index, (Single)value);
            }
            else if( value is Double )
            {
                result = Platform.Native.Bind.Double(statement, index, (Double)value);
            }
            else if( value is Boolean )
            {
                // Booleans are stored as 1 or 0; ReadColumn treats any non-zero integer as true.
                result = Platform.Native.Bind.Int(statement, index, (Boolean)value ? 1 : 0);
            }
            else if( value is Guid )
            {
                // A Guid is stored in its default text form, which ReadColumn reads back with
                // Guid.Parse.
                result = Platform.Native.Bind.Text(statement, index, ((Guid)value).ToString());
            }
            else if( value is DateTime )
            {
                // A DateTime is stored as its Ticks count alone, so its Kind is not kept;
                // ReadColumn rebuilds it with new DateTime(ticks).
                result = Platform.Native.Bind.Int64(statement, index, ((DateTime)value).Ticks);
            }
            else if( value is TimeSpan )
            {
                // A TimeSpan is stored as ticks of 100 nanoseconds, so one second binds as
                // 10000000.
                result = Platform.Native.Bind.Int64(statement, index, ((TimeSpan)value).Ticks);
            }
            else if( value is byte[] )
            {
                result = Platform.Native.Bind.Blob(statement, index, (byte[])value);
            } 
            else if( value is Uri )
            {
                // OriginalString keeps the text as the Uri was created, so a relative Uri is
                // stored as given.
                result = Platform.Native.Bind.Text(statement, index, ((Uri)value).OriginalString);
            }
            else if( type.IsEnum )
            {
                // An enum binds as its underlying integer by recursing with the converted value,
                // e.g. an int-backed value 3 goes through the Int32 case.
                Bind(statement, index, Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
            }
            else
            {
                SqliteTypeMap map;
                // Types not handled above fall back to a registered map, which must supply
                // ToSqliteText; such values are always stored as text.
                if (SqliteTypeConverter.TypeMaps.TryGetValue (type, out map) && map.ToSqliteText != null)
                {
                    result = Platform.Native.Bind.Text (statement, index, map.ToSqliteText(value));
                }
                else
                {
                    throw new SqliteException("Bind: unsupported type: {0} (value is '{1}')", (type != null ? type.FullName : "<null>") , value);
                }
            }
            
            // One check covers every branch: a failed native bind raises a SqliteException built
            // from the connection.
            connection.AssertOk(result);
        }             
    }

    /// <summary>
    /// An open connection to a SQLite database.
    /// </summary>
    public sealed class SqliteConnection : SqliteDisposable
    {
        private readonly object monitor = new object();
        
        /// <summary>
        /// Mirrors the value last passed to the native busy timeout, so the getter needs no native
        /// call.
        /// </summary>
        private TimeSpan busy_timeout = TimeSpan.Zero;

        public SqliteConnection( string databasePath, OpenFlags openFlags = OpenFlags.ReadWrite | OpenFlags.Create, TimeSpan busyTimeout = default(TimeSpan) )
        {
            // Opening comes first because every later step, including the journal-mode query
            // below, needs Handle.
            Handle = Platform.Native.Connection.Open(databasePath, openFlags);
            // Another process may hold the file's lock while it sets up the database, so the wait
            // for it is set before the first query.
            BusyTimeout = busyTimeout;
            IsInMemoryDatabase = JournalMode == JournalMode.Memory;
        }

        /// <summary>
        /// Tracks only transactions begun through BeginTransaction; a BEGIN sent as plain SQL does
        /// not set it.
        /// </summary>
        public bool IsInTransaction
        {
            get;
            private set;
        }
        
        public string LastErrorMessage
        {
            get
            {
                return Platform.Native.Connection.ErrorMessage(Handle);
            }
        }
        
        /// <summary>
        /// Raised from SqliteCommand.Prepare each time a command compiles its SQL or reuses its
        /// kept statement.
        /// </summary>
        public event Action<SqliteCommand> CommandPrepared;
        
        internal void OnCommandPrepared(SqliteCommand command)
        {
            // Copying to a local keeps a handler that unsubscribes between the null test and the
            // call from causing a null invocation.
            var handler = CommandPrepared;
            
            if(handler != null)
                handler(command);
        }
        
        public TimeSpan BusyTimeout
        {
            get { return busy_timeout; }
            set
            {
                // The native call comes first, so if it throws the stored value keeps its old
                // setting.
                Platform.Native.Connection.SetBusyTimeout(Handle, value);
                busy_timeout = value;
            }
        }
        
        public bool IsInMemoryDatabase
        {
            get;
            private set;
        }
        
        protected override void DisposeHandle()
        {
            Platform.Native.Connection.Close(Handle);
        }
        
        public SqliteCommand CreateCommand(string sql, IDictionary<string, object> parameters = null)
        {
            // Commands made here are never prepared: each execution compiles, runs and finalizes
            // its own statement.
            return new SqliteCommand(this, false, sql, parameters);
        }

        public SqliteCommand CreateCommand(string sql, params object[] namedParameters)
        {
            // A null or empty array leaves the parameters null, so nothing is bound. Example:
            // CreateCommand(sql, "id", 5) builds {id: 5}.
            SqliteParameters ps = null;
            if (namedParameters != null && namedParameters.Length > 0) {
                ps = new SqliteParameters(namedParameters);
            }
            return new SqliteCommand(this, false, sql, ps);
        }
        
        internal void AssertOk(Result result)
        {
            Assert(Result.Ok, result);
        }
        
        /// <summary>
        /// Compares the codes exactly, without reducing extended codes to their base code.
        /// </summary>
        internal void Assert(Result expectedResult, Result result)
        {
            if(expectedResult != result)
            {
                throw new SqliteException(this, expectedResult, result);
            }
        }

        /// <summary>
        /// Executes <paramref name="runningInTransactionCallback"/> in a transaction.
        /// </summary>
        public void RunInTransaction(Action runningInTransactionCallback)
        {
            RunInTransaction(TransactionType.Deferred, runningInTransactionCallback);
        }
        
        /// <summary>
        /// Executes <paramref name="runningInTransactionCallback"/> in a transaction of the given type.
        /// </summary>
        public void RunInTransaction(TransactionType transactionType, Action runningInTransactionCallback)
        {
            if( runningInTransactionCallback == null )
                throw new ArgumentNullException("runningInTransactionCallback");
            
            try
            {
                // If a tracked transaction is already open, BeginTransaction does nothing and the
                // Commit below commits that open transaction; any exception, including one from
                // Commit, triggers Rollback and is rethrown.
                BeginTransaction(transactionType);

                runningInTransactionCallback();

                Commit();
            }
            catch
            {
                Rollback();    
                throw;
            }
        }
        
        /// <summary>
        /// Begins a new transaction. 
        /// </summary>
        public void BeginTransaction(TransactionType transactionType = TransactionType.Deferred)
        {
            lock(monitor)
            {
                if(!IsInTransaction)
                {
                    // The upper-cased enum name goes into the SQL, e.g. Deferred gives "BEGIN
                    // DEFERRED TRANSACTION". The cast picks the dictionary overload of
                    // CreateCommand, since a bare null fits both overloads.
                    CreateCommand(string.Format("BEGIN {0} TRANSACTION", transactionType.ToString().ToUpper()), (IDictionary<string, object>)null).ExecuteNonQuery();
                    // The flag is set only after BEGIN succeeds, so a failed BEGIN leaves it false
                    // and a later Rollback does nothing.
                    IsInTransaction = true;
                }
            }
        }
        
        /// <summary>
        /// Commits the transaction. 
        /// </summary>
        public void Commit()
        {
            lock(monitor)
            {
                // With no tracked transaction Commit does nothing, which lets RunInTransaction
                // call it without checking first.
                if(IsInTransaction)
                {
                    CreateCommand("COMMIT", (IDictionary<string, object>)null).ExecuteNonQuery();
                    // If COMMIT throws, the flag stays true, so the Rollback that follows in
                    // RunInTransaction still issues ROLLBACK.
                    IsInTransaction = false;
                }
            }
        }
        
        /// <summary>
        /// Rolls back the transaction. 
        /// </summary>
        public void Rollback()
        {
            lock(monitor)
            {
                if(IsInTransaction)
                {
                    CreateCommand("ROLLBACK", (IDictionary<string, object>)null).ExecuteNonQuery();
                    // Cleared only after ROLLBACK succeeds, mirroring Commit.
                    IsInTransaction = false;
                }
            }
        } 
        
        public JournalMode JournalMode
        {
            get
            {
                lock(monitor)
                {
                    var val = CreateCommand("PRAGMA journal_mode", (IDictionary<string, object>)null).ExecuteScalar<string>();
                    return (JournalMode) Enum.Parse(typeof(JournalMode), val, true);
                }
            }
            set
            {
                lock(monitor)
                {
                    var requestedMode = value.ToString();
                    var currentMode = CreateCommand("PRAGMA journal_mode=" + requestedMode, (IDictionary<string, object>)null).ExecuteScalar<string>();
                    if (!string.Equals(requestedMode, currentMode, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var message = "unable to set journal_mode to '{0}'; journal_mode is currently set to '{1}'";
                        if (IsInMemoryDatabase)
                        {
                            message += "; note that only JournalMode.Memory or JournalMode.Off are valid journal modes for in-memory databases";
                        }
                        throw new SqliteException(message, requestedMode, currentMode);
                    }
                }
            }
        }
        
        public void Backup (SqliteConnection destinationBackupConnection,string sourceName = "main",string destinationName = "main")
        {
            // Copies this connection's sourceName database into destinationName on the destination
            // connection.
            var backup = Platform.Native.Backup.Init(destinationBackupConnection.Handle, destinationName, this.Handle, sourceName);
            
            // A zero handle means initialization failed; its error is read from the destination
            // connection, where SQLite records it.
            if (backup == IntPtr.Zero)
            {
                throw new SqliteException(destinationBackupConnection);
            }
            
            try
            {
                // A page count of -1 copies every remaining page in a single step, so a completed
                // copy reports Done.
                Assert (Result.Done, Platform.Native.Backup.Step (backup, -1));
            }
            finally
            {
                // Finish runs even when the step failed, so the backup object is always released;
                // its result is checked against this connection.
                Assert (Result.Ok, Platform.Native.Backup.Finish (backup));
            }
        }
    }
    
    /// <summary>
    /// Finalizes the statement of a one-shot command on Dispose; the reader must be disposed for
    /// one-shot commands because the command does not finalize it.
    /// </summary>
    public class SqliteDataReader : IDisposable
    {
        IntPtr statement;
        /// <summary>
        /// Created only for waitable readers and left null otherwise.
        /// </summary>
        ManualResetEvent dispose_wait;

        internal SqliteDataReader(SqliteCommand command, IntPtr statement, bool waitable)
        {
            Command = command;
            this.statement = statement;
            
            if(waitable)
            {
                dispose_wait = new ManualResetEvent(false);
            }
        }

        /// <summary>
        /// Gets the command for this reader.
        /// </summary>
        public SqliteCommand Command
        {
            get;
            private set;
        }

        public void Dispose()
        {
            // The guard stops a second Dispose from finalizing twice or setting the event again.
            if (statement != IntPtr.Zero) 
            {
                // A prepared command keeps its statement for reuse and releases it in its own Dispose.
                if (!Command.IsPrepared)
                    Platform.Native.Statement.Finalize (statement);
                statement = IntPtr.Zero;
                // The event is set after the statement is cleared, so threads woken in
                // WaitUntilDisposed see the reader as closed.
                if (dispose_wait != null)
                    dispose_wait.Set ();
            }
        }

        public void WaitUntilDisposed()
        {
            if (!IsClosed && (dispose_wait == null))
            {
                throw new InvalidOperationException("reader is not waitable, use SqliteCommand.ExecuteWaitableReader");
            }
            // Blocks until Dispose sets the event, then drops the event.
            dispose_wait.WaitOne();
            dispose_wait = null;
        }

        public bool IsClosed
        {
            get
            {
                return statement == IntPtr.Zero;
            }
        }
        
        public int Count
        {
            get
            {
                // The column count comes from the compiled statement, so it can be read before the
                // first Read.
                return Platform.Native.ResultSet.ColumnCount(statement);
            }
        }

        public string GetColumnName (int columnIndex)
        {
            return Platform.Native.ResultSet.ColumnName(statement, columnIndex);
        }
        
        public bool Read()
        {
            // Any step result other than a row, whether Done or an error, returns false; errors
            // are not raised here.
            return (Platform.Native.Statement.Step(statement) == Result.Row);
        }
        
        public object GetValue(int columnIndex)
        {
            return ReadColumn(statement, columnIndex, null);
        }


        public object GetValue(int columnIndex, Type clrType)
        {
            return ReadColumn(statement, columnIndex, clrType);
        }

        public T GetValue<T>(int columnIndex)
        {
            // The boxed value is cast straight to T, so T must match the type ReadColumn produces
            // for typeof(T).
            object val = ReadColumn(statement, columnIndex, typeof(T));
            return (T)val;
        }

        internal static object ReadColumn(IntPtr statement, int index, Type clrType)
        {
            // The storage class of the current value picks the default .NET type and decides
            // whether a Nullable target yields null.
            var type = Platform.Native.ResultSet.ColumnType(statement, index);
            
            // Without a target type: BLOB gives byte[], FLOAT double, INTEGER long, TEXT string,
            // and NULL returns null.
            if( clrType == null || clrType == typeof(object) )
            {
                // We don't know what .NET type to convert to, use the value's
                switch( type )
                {
                    case ColumnType.Blob:
                    {
                        clrType = typeof(byte[]);    
                        break;
                    }
                    case ColumnType.Float:
                    {
                        clrType = typeof(double);
                        break;
                    }
                    case ColumnType.Integer:
                    {
                        clrType = typeof(long);
                        break;
                    }
                    case ColumnType.Text:
                    {
                        clrType = typeof(String);  
                        break;
                    }
                    case ColumnType.Null:
                    {
                        clrType = null;
                        break;
                    }
                } // end switch (type)
            }
            
            if( clrType == null )
            {
                return null;    
            }
            
            // Common cases
            switch( Type.GetTypeCode(clrType) )
            {
                case TypeCode.String:
                {
                    return Platform.Native.ResultSet.ColumnText(statement, index);
                }
                case TypeCode.SByte:
                {
                    return (SByte)Platform.Native.ResultSet.ColumnInt(statement, index);
                }
                case TypeCode.Byte:
                {
                    return (Byte)Platform.Native.ResultSet.ColumnInt(statement, index);
                }
                case TypeCode.Int16:
                {
                    return (Int16)Platform.Native.ResultSet.ColumnInt(statement, index);
                }
                case TypeCode.UInt16:
                {
                    return (UInt16)Platform.Native.ResultSet.ColumnInt(statement, index);
                }
                case TypeCode.Int32:
                {
                    // A NULL column read as Int32 gives 0, as SQLite converts NULL to 0 for
                    // integer reads; an int? target returns null instead.
                    return (Int32)Platform.Native.ResultSet.ColumnInt(statement, index);
                }
                case TypeCode.UInt32:
                {
                    // Casts back the bits of a UInt32 stored by Bind, so a stored -1 reads as
                    // 4294967295 in an unchecked context.
                    return (UInt32)Platform.Native.ResultSet.ColumnInt(statement, index);
                }
                case TypeCode.Int64:
                {
                    return (Int64)Platform.Native.ResultSet.ColumnInt64(statement, index);
                }
                case TypeCode.UInt64:
                {
                    return (UInt64)Platform.Native.ResultSet.ColumnInt64(statement, index);
                }
                case TypeCode.Double:
                {
                    return (Double)Platform.Native.ResultSet.ColumnDouble(statement, index);
                }
                case TypeCode.Single:
                {
                    // Narrowing from double can lose precision for values that were not written as
                    // Single.
                    return (Single)Platform.Native.ResultSet.ColumnDouble(statement, index);
                }
                case TypeCode.Boolean:
                {
                    return Platform.Native.ResultSet.ColumnInt(statement, index) != 0;
                }
                case TypeCode.DateTime:
                {                    
                    // Reverses Bind: the stored integer is a tick count.
                    return new DateTime(Platform.Native.ResultSet.ColumnInt64(statement, index));
                }                
                default:
                {
                    if (clrType == typeof(TimeSpan))
                    {
                        return new TimeSpan(Platform.Native.ResultSet.ColumnInt64(statement, index));
                    }
                    else if (clrType == typeof(Guid))
                    {
                        // Guid.Parse throws a FormatException for text that is not a Guid.
                        return Guid.Parse(Platform.Native.ResultSet.ColumnText(statement, index));
                    }
                    else if( clrType == typeof(byte[]) )
                    {
                        return Platform.Native.ResultSet.ColumnBlob(statement, index);
                    }
                    else if( clrType == typeof(Uri) )
                    {
                        var text = Platform.Native.ResultSet.ColumnText(statement, index);
                        // Empty text and text that Uri.TryCreate rejects both read as null instead
                        // of throwing.
                        if (string.IsNullOrEmpty(text))
                        {
                            return null;
                        }
                        Uri uri;
                        if (Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out uri))
                        {
                            return uri;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if( clrType.IsEnum )
                    {
                        return Enum.ToObject(clrType, ReadColumn(statement, index, Enum.GetUnderlyingType(clrType)));
                    }
                    else
                    {                        
                        var underlying = Nullable.GetUnderlyingType(clrType);
                        if (underlying != null)
                        {
                            // NULL gives null; otherwise the value is read as the underlying type,
                            // e.g. int? from an INTEGER column returns a boxed int.
                            return type == ColumnType.Null ? null : ReadColumn(statement, index, underlying);
                        }
                        SqliteTypeMap map;
                        // Only types registered with a FromSqliteText delegate can be read here;
                        // the delegate gets the requested type and the column's text.
                        if (SqliteTypeConverter.TypeMaps.TryGetValue (clrType, out map) && map.FromSqliteText != null)
                        {
                            return map.FromSqliteText(clrType, Platform.Native.ResultSet.ColumnText(statement, index));
                        }
                        throw new SqliteException("ReadColumn: unsupported type: " + clrType.FullName);
                    }
                }
            }                
        }
    }
  
    /// <summary>
    /// A disposeable SQLite object.
    /// </summary>
    public abstract class SqliteDisposable : IDisposable
    {
        /// <summary>
        /// The native handle released by the derived class's DisposeHandle; IntPtr.Zero means
        /// closed.
        /// </summary>
        internal IntPtr Handle;
        
        protected abstract void DisposeHandle();

        protected SqliteDisposable() {}
        
        internal void AssertHandle()
        {
            if(Handle == IntPtr.Zero)
                throw new ObjectDisposedException("SqliteDisposable");
        }
        
        public void Dispose()
        {
            // DisposeHandle runs at most once; zeroing the handle turns later Dispose calls into
            // no-ops and makes AssertHandle throw.
            if(Handle != IntPtr.Zero)
            {
                DisposeHandle();
                Handle = IntPtr.Zero;
            }
        }
    }
}
#endregion

#region SqliteNative.android.cs

// android specific
namespace Sqlite
{
    class SqliteNativeAndroid : SqliteNativeCommon, INative
    {
        public SqliteNativeAndroid() : base()
        {     
            // Fills each INative slot with its DllImport-based implementation and a marshaller
            // that measures native strings with the C library's strlen.
            this.Marshal = new AndroidMarshal();
            this.Connection = new DllImportConnection();
            this.Statement = new DllImportStatement();
            this.ResultSet = new DllImportResultSet();
            this.Backup = new DllImportBackup();
            this.Bind = new DllImportBind();
            this.Core = new DllImportCore();
        }        

        #region INative Members

        public ICore Core { get; set; }

        public IConnection Connection { get; set; }

        public IStatement Statement { get; set; }

        public IResultSet ResultSet { get; set; }

        public IBind Bind { get; set; }

        public IBackup Backup { get; set; }

        public IMarshal Marshal { get; set; }

        #endregion
    }

    class AndroidMarshal : UnsafeMarshal
    {
        #region mono api

        /// <summary>
        /// The string length helper comes from the platform C library.
        /// </summary>
        [DllImport("libc", EntryPoint = "strlen", SetLastError = true, CallingConvention=CallingConvention.Cdecl)]
        static extern IntPtr strlen(IntPtr s);

        #endregion

        public AndroidMarshal() : base() {}
        
        /// <summary>
        /// Returns the byte count before the first zero byte, which PtrToString uses as the UTF-8
        /// length.
        /// </summary>
        internal override IntPtr StringLength(IntPtr s)
        {
            return strlen(s);
        }
    }
}

#endregion

#region SqliteNativeCommon.cs

namespace Sqlite
{
    class SqliteNativeCommon
    {
        public SqliteNativeCommon()
        {
        }
        
        /// <summary>
        /// Builds the exception from the result code alone; the overload below also passes the
        /// native handle.
        /// </summary>
        public void AssertOk(Result result)
        {
            if(result != Result.Ok)
            {
                throw new SqliteException(result);
            }
        }
        
        public void AssertOk(IntPtr sqliteHandle, Result result)
        {
            if(result != Result.Ok)
            {
                throw new SqliteException(sqliteHandle, result);
            }
        }

        public bool CanUseIndex
        {
            get { return true; }
        }
    }
}

#endregion

#region SqliteMarshal.cs

namespace Sqlite
{
    abstract class UniversalMarshal : IMarshal
    {
        protected UniversalMarshal()
        {
        }

        public abstract string PtrToString(IntPtr p);

        public IntPtr AllocHeap(int size)
        {
            return Marshal.AllocHGlobal(size);
        }

        public IntPtr StringToHeap(string value)
        {
            IntPtr nativeValue;
            StringToHeap(value, out nativeValue);
            return nativeValue;
        }

        /// <summary>
        /// Encodes value as UTF-8 into newly allocated unmanaged memory that the caller must free,
        /// and returns the encoded length without the terminator. Example: "é" takes 2 bytes, so 6
        /// are allocated and 2 is returned; null yields IntPtr.Zero and 0.
        /// </summary>
        public int StringToHeap(string value, out IntPtr native)
        {
            if (value == null) {
                native = IntPtr.Zero;
                return 0;
            }

            var encoding = System.Text.Encoding.UTF8;
            var chars = value.ToCharArray(0, value.Length);
            // to terminate in a unicode character, create 4 zero bytes which should cover
            // UTF8 (1 byte), UTF16 (2 bytes), UTF32 (4 bytes) encodings
            var bytes = new byte[encoding.GetByteCount(chars) + 4];
            // The check confirms the buffer holds exactly the encoded bytes followed by the four
            // zero bytes.
            var bytesWritten = encoding.GetBytes(chars, 0, chars.Length, bytes, 0);
            if (bytesWritten != bytes.Length - 4)
                throw new NotSupportedException("encoding.GetBytes() doesn't equal encoding.GetByteCount()!");

            native = AllocHeap(bytes.Length);
            if (native == IntPtr.Zero)
                throw new Exception("out of memory");

            bool success = false;
            try {
                // memcpy(), with the size bytes already included
                Marshal.Copy(bytes, 0, native, bytes.Length);
                success = true;
            }
            finally {
                // If the copy throws, the buffer is freed before the exception leaves; on success
                // ownership passes to the caller through native.
                if (!success) {
                    Platform.FreeHeap(native);
                }
            }
            return (bytes.Length - 4);
        }
    }


    abstract class UnsafeMarshal : UniversalMarshal
    {
        protected UnsafeMarshal()
        {
        }

        internal abstract IntPtr StringLength(IntPtr s);
 
        public unsafe override string PtrToString(IntPtr p)
        {
            if (p == IntPtr.Zero) {
                return null;
            }

            // strlen counts bytes, not characters, and that count is passed to the UTF-8 decoder
            // as the byte length.
            var len = (int)StringLength(p);
            // trailing zero characters are trimmed from the decoded string
            var buff = new string((sbyte*)p, 0, (int)len, Encoding.UTF8);
            var buffLen = buff.Length;
            // Walks back over trailing '\0' characters; a string without them is returned as is.
            while(buffLen > 0 && buff[buffLen-1] == 0)
            {
                buffLen--;
            }
            if(buffLen == buff.Length)
            {
                return buff;
            }
            else
            {
                return buff.Substring(0, buffLen);
            }            
        }
    }
}
#endregion

#region SqliteParameters.cs

namespace Sqlite
{
    /// <summary>
    /// A dictionary of parameters used when executing a SQL statement.
    /// </summary>
    public class SqliteParameters : Dictionary<string, object>
    {
        public SqliteParameters(params object[] namedParameters)
        {
            // Reads alternate name/value pairs: ("id", 5, "name", "x") gives {id: 5, name: "x"}.
            // An odd length throws, and so does a name that is not a non-blank string, reported by
            // its array index, e.g. 2 for the second pair.
            if (namedParameters.Length % 2 != 0) {
                throw new ArgumentException("must have an even number of elements", "namedParameters");
            }
            for (var i = 0; i < namedParameters.Length; i += 2) {
                var name = namedParameters[i] as string;
                if (string.IsNullOrWhiteSpace(name)) {
                    throw new ArgumentException(string.Format("invalid parameter name (index = {0})", i));
                }
                // Goes through the Add below, so a repeated name throws from Dictionary.Add.
                Add(name, namedParameters[i+1]);
            }
        }

        /// <summary>
        /// Adds a new parameter to the dictionary.
        /// </summary>
        public new void Add(string name, object value)
        {
            // This method hides Dictionary.Add, so the check applies only to calls made through a
            // SqliteParameters reference; calls through the base class or IDictionary bypass it.
            if (string.IsNullOrWhiteSpace(name)) {
                throw new ArgumentException("invalid parameter name", "name");
            }

            base.Add(name, value);
        }
    }
}

#endregion

#region SqliteTypeConverter.cs

namespace Sqlite
{
    /// <summary>
    /// Provides methods for converting CLR types to SQLite column types and vica versa.
    /// </summary>
    /// <remarks>
    /// To extend SQLite support beyond what is included by default you can map additional CLR types to specific
    /// SQLite column types using the <see cref="SqliteTypeConverter.RegisterSqliteColumnType">RegisterSqliteColumnType</see> 
    /// extension method.
    /// </remarks>
    /// <seealso cref="SqliteParameters"/>
    public static class SqliteTypeConverter
    {
        /// <summary>
        /// Maps each CLR type to the column type text that GetSqliteColumnType returns; the
        /// built-in entries have no text converters because Bind and ReadColumn handle these types
        /// directly.
        /// </summary>
        static Dictionary<Type, SqliteTypeMap> type_maps =
            new Dictionary<Type, SqliteTypeMap> () {
                { typeof(byte[]), new SqliteTypeMap () { ColumnType = "BLOB", } },
                { typeof(string), new SqliteTypeMap () { ColumnType = "TEXT", } },
                { typeof(Uri), new SqliteTypeMap () { ColumnType = "TEXT", } },
                
                { typeof(bool), new SqliteTypeMap () { ColumnType = "INTEGER", } },
                { typeof(SByte), new SqliteTypeMap () { ColumnType = "INTEGER", } },
                { typeof(Byte), new SqliteTypeMap () { ColumnType = "INTEGER", } },
                { typeof(Int16), new SqliteTypeMap () { ColumnType = "INTEGER", } },
                { typeof(UInt16), new SqliteTypeMap () { ColumnType = "INTEGER", } },
                { typeof(Int32), new SqliteTypeMap () { ColumnType = "INTEGER", } },
                { typeof(UInt32), new SqliteTypeMap () { ColumnType = "INTEGER", } },
                { typeof(Int64), new SqliteTypeMap () { ColumnType = "INTEGER", } },
                { typeof(UInt64), new SqliteTypeMap () { ColumnType = "INTEGER", } },                
                
                { typeof(Single), new SqliteTypeMap () { ColumnType = "FLOAT", } },
                { typeof(Double), new SqliteTypeMap () { ColumnType = "FLOAT", } },
                
                { typeof(DateTime), new SqliteTypeMap () { ColumnType = "INTEGER", } },
                { typeof(TimeSpan), new SqliteTypeMap () { ColumnType = "INTEGER", } },

                { typeof(Nullable<bool>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } },
                { typeof(Nullable<SByte>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } },
                { typeof(Nullable<Byte>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } },
                { typeof(Nullable<Int16>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } },
                { typeof(Nullable<UInt16>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } },
                { typeof(Nullable<Int32>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } },
                { typeof(Nullable<UInt32>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } },
                { typeof(Nullable<Int64>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } },
                { typeof(Nullable<UInt64>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } },                
                
                { typeof(Nullable<Single>), new SqliteTypeMap () { ColumnType = "FLOAT NULL", } },
                { typeof(Nullable<Double>), new SqliteTypeMap () { ColumnType = "FLOAT NULL", } },
                
                { typeof(Nullable<DateTime>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } },
                { typeof(Nullable<TimeSpan>), new SqliteTypeMap () { ColumnType = "INTEGER NULL", } }
            };
        
        /// <summary>
        /// Read by Bind and ReadColumn as the fallback for types they do not handle themselves.
        /// </summary>
        internal static IDictionary<Type, SqliteTypeMap> TypeMaps
        {
            get
            {
                return type_maps;
            }
        }
        
        public static void RegisterSqliteColumnType(this Type type, SqliteTypeMap sqliteColumnType)
        {
            // The indexer adds or replaces, so registering a type again overwrites its earlier
            // map, built-in entries included.
            type_maps[type] = sqliteColumnType;
        }
        
        /// <summary>
        /// Gets the SQLite column type suitable for binding the specified CLR type to a database column.
        /// </summary>
        public static string GetSqliteColumnType(this Type type)
        {
            SqliteTypeMap map;

            // The lookup comes first, so a registered map overrides the INTEGER default an enum
            // gets below. Example: typeof(int?) gives "INTEGER NULL".
            if (type_maps.TryGetValue (type, out map)) {
                return map.ColumnType;
            }
            if (type.IsEnum) {
                return "INTEGER";
            }
            throw new Exception(string.Format("The type {0} cannot be bound to a database column.", type.Name));
        }
    }

    /// <summary>
    /// Represents the mapping of a CLR type to a SQLite column type and its text conversions.
    /// </summary>
    public struct SqliteTypeMap
    {
        /// <summary>
        /// Column type text used in table definitions, e.g. "INTEGER NULL".
        /// </summary>
        public string ColumnType { get; set; }

        /// <summary>
        /// Takes the requested type and the column's text and returns the value; ReadColumn calls
        /// it only when no built-in conversion matches.
        /// </summary>
        public Func<Type, string, object> FromSqliteText { get; set; }

        /// <summary>
        /// Turns a value into the text that Bind stores; a default struct leaves both delegates
        /// null, which makes Bind and ReadColumn reject the type.
        /// </summary>
        public Func<object, string> ToSqliteText { get; set; }
    }
}

#endregion

#region EnumerableExtensions.cs

namespace System.Collections.Generic
{
	/// <summary>
	/// Extensions for Enumerable.
	/// </summary>
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Creates a string representation of the collection suitable for displaying in an error message or debugging.
		/// </summary>
		public static string Stringify<T>(this IEnumerable<T> collection) where T : class
		{
			// A null collection prints as "<null>" and an empty one as "[]".
			if (collection == null) {
				return "<null>";
			}
			
			var text = new System.Text.StringBuilder("[");
			// Set after the first element, so ", " goes before every later one: ["a", null] prints
			// as "[a, <null>]".
			var first = false;

			foreach (var v in collection) {
				if (first) {
					text.Append(", ");
				}
				text.Append((ReferenceEquals(v, null)) ? "<null>" : v.ToString());
				first = true;
			}
			return text.Append("]").ToString();
		}

		/// <summary>
		/// Returns a shuffled copy of the list (Fisher-Yates); the list itself keeps its order.
		/// </summary>
		public static List<T> KnuthShuffle<T>(this List<T> list)
		{
			// Shuffles a copy, so the caller's list keeps its order.
			var shuffled = new List<T>(list);
			var random = new Random();
			// Walks from the end, swapping each slot with a random index from 0 through i, since
			// Next(i + 1) excludes its bound; the loop stops at 1 because slot 0 has no other
			// choice left.
			for (int i = shuffled.Count - 1; i > 0; i--) {
				shuffled.Swap(i, random.Next(i + 1));
			}
			return shuffled;
		}

		public static void Swap<T>(this List<T> list, int index1, int index2)
		{
			// Swaps through a temporary; equal indexes leave the list unchanged.
			T item = list[index1];
			list[index1] = list[index2];
			list[index2] = item;
		}
	}
}
#endregion
