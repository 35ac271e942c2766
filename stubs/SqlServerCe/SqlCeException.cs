// Stands in for SQL Server Compact's SqlCeException: SQLite errors from Mono.Data.Sqlite are
// raised under this type with the HResults SQL CE gives (the sync code tests them).
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    [Serializable]
    public sealed class SqlCeException : DbException
    {
        /// <summary>Generic failure.</summary>
        internal const int E_FAIL = -2147467259;

        /// <summary>0x80040E37, the table does not exist.</summary>
        internal const int DB_E_NOTABLE = -2147217865;

        internal SqlCeException(string message, int hresult, Exception inner)
            : base(message, inner)
        {
            HResult = hresult;
        }

        internal static SqlCeException From(SqliteException e)
        {
            var hresult = e.Message.IndexOf("no such table", StringComparison.OrdinalIgnoreCase) >= 0 ? DB_E_NOTABLE : E_FAIL;
            return new SqlCeException(e.Message, hresult, e);
        }
    }
}
