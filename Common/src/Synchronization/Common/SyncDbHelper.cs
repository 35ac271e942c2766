/*
 * Runs SQL Server Compact commands for synchronization over one connection that is opened lazily
 * and reused. Besides raw SQL execution and table checks or drops, it keeps a last anchor string
 * for each table in a sync_anchors table. Writing an anchor creates that table when the insert or
 * update fails with one specific error code. CloseConnection closes the shared connection, and the
 * next command reopens it.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Web.Services.Protocols;

namespace Common.Synchronization.Common
{
    public class SyncDbHelper
    {
        private readonly string _connStr;
        public SyncDbHelper(string connStr)
        {
            _connStr = connStr;
        }

        private SqlCeConnection _conn;
        /// <summary>
        /// Creates the connection on first use and reopens it when it is closed or broken, so every
        /// command gets an open connection.
        /// </summary>
        private SqlCeConnection Connection
        {
            get
            {
                if (_conn == null)
                {
                    _conn = new SqlCeConnection(_connStr);
                }
                if (_conn.State == ConnectionState.Broken)
                {
                    _conn.Close();
                }
                if (_conn.State == ConnectionState.Closed)
                {
                    _conn.Open();
                }
                return _conn;
            }
        }

        public void CloseConnection()
        {
            if (_conn != null && _conn.State != ConnectionState.Closed)
            {
                _conn.Close();
            }
        }

        public int ExecQuery(string sql)
        {
            SqlCeCommand cmd = Connection.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteNonQuery();
        }

        public bool IsTableExist(string tableName)
        {
            // Both sides are upper-cased, so the name match ignores case; the result is true only
            // when the count is exactly 1.
            SqlCeCommand cmd = new SqlCeCommand("select count(*) from information_schema.tables t where upper(t.table_name) = @tableName", Connection);
            cmd.Parameters.AddWithValue("@tableName", tableName.ToUpper());
            SqlCeDataReader reader = cmd.ExecuteReader();
            try
            {
                reader.Read();
                return reader.GetInt32(0) == 1;
            } 
            finally
            {
                // The reader is closed in finally, also when Read or GetInt32 throws.
                if (!reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        public void DropTable(string tableName)
        {
            try
            {
                SqlCeCommand cmd = new SqlCeCommand("drop table " + tableName, Connection);
                cmd.ExecuteNonQuery();
            } 
            catch (SqlCeException ex)
            {
                // Only this one error code is ignored, so the drop quietly does nothing in that
                // case; any other database error is rethrown.
                if (ex.HResult != -2147217865)
                    throw;
            }
        }


        public string GetTableAnchor(string tableName)
        {
            // Any error, including a missing sync_anchors table, yields an empty string, while a
            // table with no row for the name yields null from the scalar cast.
            try
            {
                SqlCeCommand cmd = new SqlCeCommand("select last_anchor from sync_anchors where table_name = @tableName", Connection);
                cmd.Parameters.AddWithValue("@tableName", tableName ?? string.Empty);
                return (string)cmd.ExecuteScalar();
            }
            catch
            {
                return string.Empty;
            }
        }

        public void SetTableAnchor(string tableName, string anchor)
        {
            SetTableAnchor(tableName, anchor, true);
        }

        /// <summary>
        /// Updates first and inserts only when no row changed, with the same parameters. On the
        /// error code that DropTable ignores, it creates sync_anchors and tries once more with
        /// checkError false, so a second failure is rethrown and no loop happens.
        /// </summary>
        private void SetTableAnchor(string tableName, string anchor, bool checkError)
        {
            SqlCeCommand cmdU = new SqlCeCommand("update sync_anchors set last_anchor = @anchor where table_name = @tableName", Connection);
            cmdU.Parameters.AddWithValue("@anchor", anchor ?? string.Empty);
            cmdU.Parameters.AddWithValue("@tableName", tableName ?? string.Empty);
            try
            {
                if (cmdU.ExecuteNonQuery() == 0)
                {
                    cmdU.CommandText = "insert into sync_anchors(table_name, last_anchor) values(@tableName, @anchor)";
                    cmdU.ExecuteNonQuery();
                }
            }
            catch (SqlCeException ex)
            {
                if (ex.HResult == -2147217865 && checkError)
                {
                    // Both columns are nvarchar(20), so table names and anchors are limited to 20
                    // characters.
                    ExecQuery("create table sync_anchors(table_name nvarchar(20) primary key, last_anchor nvarchar(20))");
                    SetTableAnchor(tableName, anchor, false);
                }
                else
                    throw;
            }
        }

    }
}
