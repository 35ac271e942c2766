// Stands in for SQL Server Compact's SqlCeEngine: CreateDatabase makes an empty SQLite file
// (Mono.Data.Sqlite), the one explicit way a new database comes to exist.
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string _connectionString;

        public SqlCeEngine(string connectionString)
        {
            _connectionString = connectionString;
        }

        public void CreateDatabase()
        {
            var path = SqlCeConnection.DataSourceOf(_connectionString);
            if (File.Exists(path))
            {
                throw new SqlCeException(string.Format("The database file already exists. [ File name = {0} ]", path), SqlCeException.E_FAIL, null);
            }
            SqliteConnection.CreateFile(path);
        }

        public void Dispose()
        {
        }
    }
}
