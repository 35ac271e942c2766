/*
 * SQL Server Compact provider that builds commands, adapters and transactions on one shared
 * connection. Opening is reference-counted under a lock: nested OpenConnection and CloseConnection
 * pairs share one physical open, and only the outermost close closes it. Validate must run first;
 * it stores the connection string, force-opens and sets IsValid from a scalar query. Ordinary
 * opens refuse while IsValid is false, and a failed physical open marks the provider invalid and
 * discards the connection.
 */
using System;
using System.Data.Common;
using System.Data.SqlServerCe;
using Common.Classes;

namespace Common.DB
{
    /// <summary>
    /// Implements actions, specific to DBMS SQL Server Compact Edition
    /// </summary>
    public class SqlCeDBProvider : BaseDbProvider
    {
        SqlCeConnection _connection;
        /// <summary>
        /// Count of outstanding successful opens; the connection is physically open only while this
        /// is above zero.
        /// </summary>
        int _openCounter = 0;
        private readonly object _lock = new object();

        public override DbCommandBuilder GetCommandBuilder(DbDataAdapter adapter)
        {
            using (new StopwatchHelper("GetCommandBuilder"))
            {
                // The adapter must be a SqlCeDataAdapter, or the cast throws InvalidCastException.
                return new SqlCeCommandBuilder((SqlCeDataAdapter)adapter);
            }
        }

        private void ValidateConnection()
        {
            // Adapters and transactions need an existing connection object, though not necessarily
            // an open one.
            if (_connection == null)
            {
                throw new WrongDataProviderUseException();
            }
        }

        public override DbDataAdapter GetDataAdapter(string sql)
        {
            using (new StopwatchHelper("GetDataAdapter"))
            {
                ValidateConnection();
                return new SqlCeDataAdapter(sql, _connection);
            }
        }

        public override void AddParameter(DbCommand command, string name, object value)
        {
            ((SqlCeCommand)command).Parameters.AddWithValue(name, value);
        }

        public override DbCommand GetCommand(string sql)
        {
            using (new StopwatchHelper("GetCommand"))
            {
                return new SqlCeCommand(sql, _connection);
            }
        }

        public override bool OpenConnection()
        {
            return InternalOpenConnection(false);
        }

        /// <summary>
        /// forceConnect lets Validate open while IsValid is still false.
        /// </summary>
        public bool InternalOpenConnection(bool forceConnect)
        {
            using (new StopwatchHelper("InternalOpenConnection"))
            {
                lock (_lock)
                {
                    if (!forceConnect && !IsValid)
                        return false;


                    // Only the first opener touches the physical connection. For example, open,
                    // open, close, close gives one physical open and one physical close at the
                    // last call.
                    if (_openCounter == 0)
                    {
                        if (_connection == null)
                        {


                            _connection = new SqlCeConnection(_connectionString);

                        }

                        try
                        {
                            _connection.Open();
                        }
                        catch
                        {
                            IsValid = false;
                            DisposeConnection();
                            throw new ConnectionIsNotValidException();
                        }

                    }

                    // Reached only after a successful open; a failed open throws before this, and
                    // DisposeConnection has already reset the count to 0.
                    _openCounter++;
                    return true;
                }
            }
        }

        public override void CloseConnection()
        {
            using (new StopwatchHelper("CloseConnection"))
            {
                lock (_lock)
                {
                    // At 1 this is the last close, so the connection closes and the count falls to
                    // 0. At 0 an extra close is ignored, so the count never goes negative.
                    if (_openCounter == 1)
                    {
                        if (_connection != null)
                        {
                            _connection.Close();
                        }
                    }
                    else if (_openCounter == 0)
                    {
                        return;
                    }
                    _openCounter--;
                }
            }
        }

        /// <summary>
        /// Resets the count to zero even if callers still hold opens; their later closes then fall
        /// into the zero case of CloseConnection.
        /// </summary>
        public override void DisposeConnection()
        {
            using (new StopwatchHelper("DisposeConnection"))
            {
                if (_connection != null)
                {
                    _connection.Dispose();
                    _connection = null;
                    _openCounter = 0;
                    GC.Collect();
                }
            }
        }

        public override DbTransaction BeginTransaction()
        {
            using (new StopwatchHelper("BeginTransaction"))
            {
                ValidateConnection();
                return _connection.BeginTransaction();
            }
        }

        public override void Validate(string connectionString, string validationQuery, int tablesCount)
        {
            using (new StopwatchHelper("Validate"))
            {
                _connectionString = connectionString;
                // IsValid stays false during the whole check, so ordinary opens return false
                // meanwhile.
                IsValid = false;
                try
                {
                    DisposeConnection();
                    if (InternalOpenConnection(true))
                    {
                        try
                        {
                            var cmd = GetCommand(validationQuery);


                            var count = cmd.ExecuteScalar();
                            // The scalar must be an int of at least tablesCount; with tablesCount
                            // 12, a result of 11 leaves the provider invalid. A null result or any
                            // exception, including a failed cast, also leaves it invalid.
                            if (count != null && (int)count >= tablesCount)
                            {
                                IsValid = true;
                            }

                        }
                        finally
                        {
                            // The count drops back to zero, so the next ordinary open reopens the
                            // connection.
                            CloseConnection();
                        }
                    }

                }
                catch (Exception)
                {
                    IsValid = false;
                }
            }
        }
    }
}
