// Stands in for SQL Server Compact's SqlCeConnection: the database file is an SQLite file and the
// work is handed to Mono.Data.Sqlite. As with SQL CE, opening a file that does not exist fails;
// a new database is made only by SqlCeEngine.CreateDatabase.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString;
        private string _dataSource;

        internal SqliteConnection Inner { get; private set; }

        /// <summary>The transaction begun on this connection and not yet finished; commands
        /// without a Transaction of their own run inside it, as on SQL CE.</summary>
        internal SqlCeTransaction ActiveTransaction { get; set; }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value;
                _dataSource = DataSourceOf(value);
            }
        }

        public override string Database { get { return string.Empty; } }

        public override string DataSource { get { return _dataSource; } }

        public override string ServerVersion { get { return Inner != null ? Inner.ServerVersion : string.Empty; } }

        public override ConnectionState State { get { return Inner != null ? Inner.State : ConnectionState.Closed; } }

        public override void Open()
        {
            if (!File.Exists(_dataSource))
            {
                throw new SqlCeException(string.Format("The database file cannot be found. Check the path to the database. [ Data Source = {0} ]", _dataSource), SqlCeException.E_FAIL, null);
            }
            if (Inner == null)
            {
                Inner = new SqliteConnection(SqliteConnectionString(_dataSource));
            }
            try
            {
                Inner.Open();
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        public override void Close()
        {
            ActiveTransaction = null;
            if (Inner != null)
            {
                Inner.Close();
            }
        }

        public new SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(null, this);
        }

        public new SqlCeTransaction BeginTransaction()
        {
            return (SqlCeTransaction)BeginDbTransaction(IsolationLevel.Unspecified);
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            try
            {
                ActiveTransaction = new SqlCeTransaction(this, Inner.BeginTransaction());
                return ActiveTransaction;
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Inner != null)
            {
                Close();
                Inner.Dispose();
                Inner = null;
            }
            base.Dispose(disposing);
        }

        internal static string DataSourceOf(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
            object value;
            return builder.TryGetValue("Data Source", out value) ? (string)value : string.Empty;
        }

        /// <summary>
        /// Guids are kept as text (readable with the sqlite3 tool); the default timeout lets the
        /// program's, the sync's and the GPS thread's connections wait for each other's locks.
        /// </summary>
        internal static string SqliteConnectionString(string path)
        {
            var builder = new SqliteConnectionStringBuilder();
            builder.DataSource = path;
            builder.FailIfMissing = true;
            builder.BinaryGUID = false;
            builder.DefaultTimeout = 30;
            return builder.ToString();
        }
    }
}
