// Stands in for SQL Server Compact's SqlCeTransaction over an SQLite transaction
// (Mono.Data.Sqlite).
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;

        internal SqliteTransaction Inner { get; private set; }

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }

        protected override DbConnection DbConnection { get { return _connection; } }

        /// <summary>
        /// Only the parameterless Commit is here; SQL Server Compact also has Commit(CommitMode),
        /// which chooses whether the flush to disk is immediate or deferred.
        /// </summary>
        public override void Commit()
        {
            try
            {
                Inner.Commit();
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
            finally
            {
                Finish();
            }
        }

        public override void Rollback()
        {
            try
            {
                Inner.Rollback();
            }
            finally
            {
                Finish();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // An unfinished transaction is rolled back by SQLite's own Dispose.
                Inner.Dispose();
                Finish();
            }
            base.Dispose(disposing);
        }

        private void Finish()
        {
            if (_connection.ActiveTransaction == this)
            {
                _connection.ActiveTransaction = null;
            }
        }
    }
}
