// Stands in for SQL Server Compact's SqlCeCommand: the SQL CE text is translated for SQLite
// (SqlCeDialect) and run by Mono.Data.Sqlite inside the connection's open transaction.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand _inner = new SqliteCommand();
        private readonly SqlCeParameterCollection _parameters;

        public SqlCeCommand()
        {
            _parameters = new SqlCeParameterCollection(_inner.Parameters);
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
            : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlCeConnection Connection { get; set; }

        public new SqlCeTransaction Transaction { get; set; }

        public new SqlCeParameterCollection Parameters { get { return _parameters; } }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return Transaction; }
            set { Transaction = (SqlCeTransaction)value; }
        }

        protected override DbParameterCollection DbParameterCollection { get { return _parameters; } }

        public override void Cancel()
        {
            _inner.Cancel();
        }

        /// <summary>
        /// Does nothing in this stub, so no plan is kept between runs; SQL Server Compact's Prepare
        /// compiles the command on the data source.
        /// </summary>
        public override void Prepare()
        {
        }

        /// <summary>
        /// Gives a Mono.Data.Sqlite parameter, where SQL Server Compact gives a SqlCeParameter;
        /// AddWithValue on the collection likewise hands back the SQLite parameter.
        /// </summary>
        protected override DbParameter CreateDbParameter()
        {
            return _inner.CreateParameter();
        }

        public new SqlCeDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            Dictionary<string, Type> columnTypes;
            var sql = Prepare(out columnTypes);
            // When the SqlCeDialect translation drops the statement, nothing runs and this throws,
            // while SQL Server Compact would run the statement.
            if (sql == null)
            {
                throw new SqlCeException("The statement returns no rows.", SqlCeException.E_FAIL, null);
            }
            try
            {
                return new SqlCeDataReader(_inner.ExecuteReader(behavior), columnTypes);
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            Dictionary<string, Type> columnTypes;
            // A statement that the translation drops is not run and gives -1 here, while SQL
            // Server Compact runs it.
            if (Prepare(out columnTypes) == null)
            {
                return -1;
            }
            try
            {
                return _inner.ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        /// <summary>The first column of the first row, typed as SQL CE types it.</summary>
        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        /// <summary>
        /// Hands the translated text, the connection and its open transaction to the SQLite
        /// command; returns null for a statement SQLite has no need of.
        /// </summary>
        private string Prepare(out Dictionary<string, Type> columnTypes)
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
            }
            var sql = SqlCeDialect.Translate(CommandText, out columnTypes);
            _inner.CommandText = sql;
            _inner.Connection = Connection.Inner;
            var transaction = Transaction ?? Connection.ActiveTransaction;
            _inner.Transaction = transaction != null ? transaction.Inner : null;
            _inner.CommandTimeout = CommandTimeout;
            return sql;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Stands in for SQL Server Compact's SqlCeParameterCollection; the parameters are
    /// Mono.Data.Sqlite's, named "@name" in the SQL text.
    /// </summary>
    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly SqliteParameterCollection _inner;

        internal SqlCeParameterCollection(SqliteParameterCollection inner)
        {
            _inner = inner;
        }

        public DbParameter AddWithValue(string parameterName, object value)
        {
            return _inner.AddWithValue(parameterName, value);
        }

        public override int Count { get { return _inner.Count; } }

        public override object SyncRoot { get { return _inner.SyncRoot; } }

        public override bool IsFixedSize { get { return _inner.IsFixedSize; } }

        public override bool IsReadOnly { get { return _inner.IsReadOnly; } }

        public override bool IsSynchronized { get { return _inner.IsSynchronized; } }

        public override int Add(object value) { return _inner.Add(value); }

        public override void AddRange(Array values) { _inner.AddRange(values); }

        public override void Clear() { _inner.Clear(); }

        public override bool Contains(object value) { return _inner.Contains(value); }

        public override bool Contains(string value) { return _inner.Contains(value); }

        public override void CopyTo(Array array, int index) { _inner.CopyTo(array, index); }

        public override IEnumerator GetEnumerator() { return _inner.GetEnumerator(); }

        public override int IndexOf(object value) { return _inner.IndexOf(value); }

        public override int IndexOf(string parameterName) { return _inner.IndexOf(parameterName); }

        public override void Insert(int index, object value) { _inner.Insert(index, value); }

        public override void Remove(object value) { _inner.Remove(value); }

        public override void RemoveAt(int index) { _inner.RemoveAt(index); }

        public override void RemoveAt(string parameterName) { _inner.RemoveAt(parameterName); }

        protected override DbParameter GetParameter(int index) { return _inner[index]; }

        protected override DbParameter GetParameter(string parameterName) { return _inner[parameterName]; }

        protected override void SetParameter(int index, DbParameter value) { _inner[index] = (SqliteParameter)value; }

        protected override void SetParameter(string parameterName, DbParameter value) { _inner[parameterName] = (SqliteParameter)value; }
    }
}
