// Stand-in for the Sync Framework's SQL Server Compact client provider
// (Microsoft.Synchronization.Data.SqlServerCe.SqlCeClientSyncProvider). It works on the local
// database through the System.Data.SqlServerCe stand-in and keeps its own metadata there:
// sync_client (the client id), sync_tables (key columns and last received anchor of each synced
// table) and, for every table that uploads, a table sync_trk_<table> filled by triggers with the
// keys of the rows inserted (1), updated (2) or deleted (3) since the last upload. While the
// server's changes are applied, a row in sync_suspend keeps those triggers quiet.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;

namespace Microsoft.Synchronization.Data.SqlServerCe
{
    public class SqlCeClientSyncProvider : ClientSyncProvider
    {
        private readonly string _connectionString;
        private readonly bool _createDatabase;
        private Guid _newClientId = Guid.Empty;

        public SqlCeClientSyncProvider(string connectionString, bool createDatabase)
        {
            _connectionString = connectionString;
            _createDatabase = createDatabase;
            ConflictResolver = new SyncConflictResolver();
        }

        /// <summary>Kept for the caller; deleted keys are forgotten as soon as they are uploaded.</summary>
        public int RetentionInDays { get; set; }

        /// <summary>Server changes always win here; the resolver is kept for the caller.</summary>
        public SyncConflictResolver ConflictResolver { get; private set; }

        public event EventHandler<CreatingSchemaEventArgs> CreatingSchema;
        public event EventHandler<SchemaCreatedEventArgs> SchemaCreated;
        public event EventHandler<SelectingChangesEventArgs> SelectingChanges;
        public event EventHandler<ChangesSelectedEventArgs> ChangesSelected;
        public event EventHandler<ApplyingChangesEventArgs> ApplyingChanges;
        public event EventHandler<ChangesAppliedEventArgs> ChangesApplied;

        /// <summary>
        /// Stored in the database. Until the first table is created the database file is not
        /// made, so a sync the server refuses leaves no empty database behind.
        /// </summary>
        public override Guid ClientId
        {
            get
            {
                if (DatabaseExists())
                {
                    using (var conn = Open())
                    {
                        var id = Scalar(conn, "select client_id from sync_client");
                        if (id != null) return new Guid((string)id);
                    }
                }
                if (_newClientId == Guid.Empty) _newClientId = Guid.NewGuid();
                return _newClientId;
            }
        }

        public override bool IsTableReady(string tableName)
        {
            if (!DatabaseExists()) return false;
            using (var conn = Open())
                return TableExists(conn, tableName) && Convert.ToInt32(Scalar(conn, "select count(*) from sync_tables where table_name = @p0", tableName)) == 1;
        }

        public override SyncAnchor GetTableReceivedAnchor(string tableName)
        {
            if (!DatabaseExists()) return null;
            using (var conn = Open())
            {
                var anchor = Scalar(conn, "select received_anchor from sync_tables where table_name = @p0", tableName) as string;
                return string.IsNullOrEmpty(anchor) ? null : new SyncAnchor { Anchor = Convert.FromBase64String(anchor) };
            }
        }

        public override void CreateSchema(SyncTable table, SyncSchema schema)
        {
            DataTable dt = schema != null && schema.SchemaDataSet != null ? schema.SchemaDataSet.Tables[table.TableName] : null;
            if (dt == null) throw new InvalidOperationException("The server sent no schema for table " + table.TableName);
            Raise(CreatingSchema, new CreatingSchemaEventArgs { Table = table, Schema = schema });
            var keys = dt.PrimaryKey.Select(c => c.ColumnName).ToList();
            if (keys.Count == 0) keys.Add("id");
            using (var conn = Open())
            using (var tx = conn.BeginTransaction())
            {
                string trk = "sync_trk_" + table.TableName;
                // table.CreationOption is never read here: an existing table and its tracking
                // table are always dropped and made again. The library's provider instead follows
                // the table's TableCreationOption, which can make it fail, keep or truncate the
                // existing table.
                if (TableExists(conn, table.TableName)) Exec(conn, "drop table " + table.TableName);
                if (TableExists(conn, trk)) Exec(conn, "drop table " + trk);
                var columns = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName + " " + SqlType(c) + (c.AllowDBNull ? "" : " not null"));
                Exec(conn, string.Format("create table {0} ({1}, primary key ({2}))", table.TableName, string.Join(", ", columns), string.Join(", ", keys)));
                if (table.SyncDirection == SyncDirection.Bidirectional || table.SyncDirection == SyncDirection.UploadOnly)
                    CreateTracking(conn, table.TableName, keys.Select(k => dt.Columns[k]).ToList());
                Exec(conn, "delete from sync_tables where table_name = @p0", table.TableName);
                Exec(conn, "insert into sync_tables (table_name, key_columns) values (@p0, @p1)", table.TableName, string.Join(",", keys));
                Raise(SchemaCreated, new SchemaCreatedEventArgs { Table = table, Connection = conn, Transaction = tx });
                tx.Commit();
            }
        }

        /// <summary>
        /// Change tracking here is this stub's own trigger-filled sync_trk_ table. The library's
        /// provider uses SQL Server Compact's built-in change tracking on the synced table itself.
        /// </summary>
        private static void CreateTracking(SqlCeConnection conn, string table, List<DataColumn> keys)
        {
            string trk = "sync_trk_" + table;
            string names = string.Join(", ", keys.Select(k => k.ColumnName));
            Func<string, string> values = row => string.Join(", ", keys.Select(k => row + "." + k.ColumnName));
            Func<string, string> match = row => string.Join(" and ", keys.Select(k => k.ColumnName + " = " + row + "." + k.ColumnName));
            const string quiet = "when not exists (select 1 from sync_suspend)";
            Exec(conn, string.Format("create table {0} ({1}, sync_op smallint not null, primary key ({2}))", trk,
                string.Join(", ", keys.Select(k => k.ColumnName + " " + SqlType(k))), names));
            Exec(conn, string.Format("create trigger {0}_i after insert on {1} {2} begin insert or replace into {0} ({3}, sync_op) values ({4}, 1); end",
                trk, table, quiet, names, values("new")));
            // A row inserted and not uploaded yet stays an insert when it changes.
            Exec(conn, string.Format("create trigger {0}_u after update on {1} {2} begin insert or replace into {0} ({3}, sync_op) values ({4}, coalesce((select sync_op from {0} where {5} and sync_op = 1), 2)); end",
                trk, table, quiet, names, values("new"), match("new")));
            // A row inserted and deleted between two uploads is never sent.
            Exec(conn, string.Format("create trigger {0}_d after delete on {1} {2} begin insert or replace into {0} ({3}, sync_op) select {4}, 3 where not exists (select 1 from {0} where {5} and sync_op = 1); delete from {0} where {5} and sync_op = 1; end",
                trk, table, quiet, names, values("old"), match("old")));
        }

        public override SyncContext GetChanges(SyncGroupMetadata groupMetadata, SyncSession syncSession)
        {
            Raise(SelectingChanges, new SelectingChangesEventArgs { GroupMetadata = groupMetadata, Session = syncSession });
            var ds = new DataSet();
            int count = 0;
            if (DatabaseExists())
            {
                using (var conn = Open())
                {
                    foreach (var tm in groupMetadata.TablesMetadata)
                    {
                        var keys = GetKeys(conn, tm.TableName);
                        string trk = "sync_trk_" + tm.TableName;
                        Func<int, string> changed = op => string.Format("select t.* from {0} t where exists (select 1 from {1} k where {2} and k.sync_op = {3})",
                            tm.TableName, trk, string.Join(" and ", keys.Select(k => "k." + k + " = t." + k)), op);
                        var dt = new DataTable(tm.TableName);
                        new SqlCeDataAdapter(changed(1), conn).Fill(dt);
                        foreach (DataRow row in dt.Rows) row.SetAdded();
                        int inserted = dt.Rows.Count;
                        new SqlCeDataAdapter(changed(2), conn).Fill(dt);
                        for (int i = inserted; i < dt.Rows.Count; i++) dt.Rows[i].SetModified();
                        var deleted = new DataTable();
                        new SqlCeDataAdapter(string.Format("select {0} from {1} where sync_op = 3", string.Join(", ", keys), trk), conn).Fill(deleted);
                        foreach (DataRow key in deleted.Rows)
                        {
                            var row = dt.NewRow();
                            foreach (var k in keys) row[k] = key[k];
                            dt.Rows.Add(row);
                            row.AcceptChanges();
                            row.Delete();
                        }
                        count += dt.Rows.Count;
                        ds.Tables.Add(dt);
                    }
                }
            }
            var context = new SyncContext { DataSet = ds, GroupProgress = new SyncGroupProgress { TotalChangesPending = count } };
            Raise(ChangesSelected, new ChangesSelectedEventArgs { GroupMetadata = groupMetadata, Context = context });
            return context;
        }

        public override void AcceptUploadedChanges(DataSet dataSet)
        {
            using (var conn = Open())
            using (var tx = conn.BeginTransaction())
            {
                foreach (DataTable dt in dataSet.Tables)
                {
                    var keys = GetKeys(conn, dt.TableName);
                    string sql = string.Format("delete from sync_trk_{0} where {1}", dt.TableName, string.Join(" and ", keys.Select((k, i) => k + " = @p" + i)));
                    foreach (DataRow row in dt.Rows)
                    {
                        var version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                        Exec(conn, sql, keys.Select(k => row[k, version]).ToArray());
                    }
                }
                tx.Commit();
            }
        }

        public override SyncContext ApplyChanges(SyncGroupMetadata groupMetadata, DataSet dataSet, SyncSession syncSession)
        {
            dataSet = dataSet ?? new DataSet();
            Raise(ApplyingChanges, new ApplyingChangesEventArgs { GroupMetadata = groupMetadata, Changes = dataSet });
            int applied = 0, pending = 0;
            using (var conn = Open())
            using (var tx = conn.BeginTransaction())
            {
                Exec(conn, "insert into sync_suspend (flag) values (1)");
                foreach (DataTable dt in dataSet.Tables)
                {
                    var keys = GetKeys(conn, dt.TableName);
                    string delete = string.Format("delete from {0} where {1}", dt.TableName, string.Join(" and ", keys.Select((k, i) => k + " = @p" + i)));
                    var columns = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                    string insert = string.Format("insert into {0} ({1}) values ({2})", dt.TableName, string.Join(", ", columns),
                        string.Join(", ", columns.Select((c, i) => "@p" + i)));
                    foreach (DataRow row in dt.Rows)
                    {
                        pending++;
                        bool deleted = row.RowState == DataRowState.Deleted;
                        var version = deleted ? DataRowVersion.Original : DataRowVersion.Current;
                        int removed = Exec(conn, delete, keys.Select(k => row[k, version]).ToArray());
                        applied += deleted ? removed : Exec(conn, insert, columns.Select(c => row[c]).ToArray());
                    }
                }
                Exec(conn, "delete from sync_suspend");
                string anchor = groupMetadata.NewAnchor == null || groupMetadata.NewAnchor.Anchor == null ? null : Convert.ToBase64String(groupMetadata.NewAnchor.Anchor);
                foreach (var tm in groupMetadata.TablesMetadata)
                    Exec(conn, "update sync_tables set received_anchor = @p0 where table_name = @p1", anchor, tm.TableName);
                tx.Commit();
            }
            var context = new SyncContext
            {
                DataSet = dataSet,
                NewAnchor = groupMetadata.NewAnchor,
                GroupProgress = new SyncGroupProgress { TotalChangesPending = pending, TotalChangesApplied = applied }
            };
            Raise(ChangesApplied, new ChangesAppliedEventArgs { GroupMetadata = groupMetadata, Context = context });
            return context;
        }

        #region Helpers

        private string DatabasePath()
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = _connectionString };
            return (string)builder["Data Source"];
        }

        private bool DatabaseExists()
        {
            return File.Exists(DatabasePath());
        }

        /// <summary>Opens the database, creating it with the metadata tables first when allowed.</summary>
        private SqlCeConnection Open()
        {
            if (_createDatabase && !DatabaseExists())
            {
                using (var engine = new SqlCeEngine(_connectionString)) engine.CreateDatabase();
            }
            var conn = new SqlCeConnection(_connectionString);
            conn.Open();
            if (!TableExists(conn, "sync_client"))
            {
                Exec(conn, "create table sync_client (client_id nvarchar(36) not null)");
                Exec(conn, "create table sync_tables (table_name nvarchar(100) not null primary key, key_columns nvarchar(255) not null, received_anchor nvarchar(100))");
                Exec(conn, "create table sync_suspend (flag int)");
                if (_newClientId == Guid.Empty) _newClientId = Guid.NewGuid();
                Exec(conn, "insert into sync_client (client_id) values (@p0)", _newClientId.ToString());
            }
            return conn;
        }

        private static List<string> GetKeys(SqlCeConnection conn, string table)
        {
            var keys = Scalar(conn, "select key_columns from sync_tables where table_name = @p0", table) as string;
            return (string.IsNullOrEmpty(keys) ? "id" : keys).Split(',').ToList();
        }

        private static bool TableExists(SqlCeConnection conn, string table)
        {
            return Convert.ToInt32(Scalar(conn, "select count(*) from information_schema.tables t where upper(t.table_name) = @p0", table.ToUpperInvariant())) > 0;
        }

        /// <summary>A type SQL Server Compact maps back to the column's type; the server's own when it sends one.</summary>
        private static string SqlType(DataColumn col)
        {
            var declared = col.ExtendedProperties["SqlType"] as string;
            if (!string.IsNullOrEmpty(declared)) return declared;
            var t = col.DataType;
            if (t == typeof(Guid)) return "uniqueidentifier";
            if (t == typeof(DateTime)) return "datetime";
            if (t == typeof(short)) return "smallint";
            if (t == typeof(int)) return "int";
            if (t == typeof(long)) return "bigint";
            if (t == typeof(byte)) return "tinyint";
            if (t == typeof(bool)) return "bit";
            if (t == typeof(double)) return "float";
            if (t == typeof(decimal)) return "numeric(18,4)";
            if (t == typeof(byte[])) return "image";
            return col.MaxLength > 0 && col.MaxLength <= 4000 ? "nvarchar(" + col.MaxLength + ")" : "ntext";
        }

        private static SqlCeCommand Command(SqlCeConnection conn, string sql, object[] args)
        {
            var cmd = new SqlCeCommand(sql, conn);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        private static int Exec(SqlCeConnection conn, string sql, params object[] args)
        {
            using (var cmd = Command(conn, sql, args)) return cmd.ExecuteNonQuery();
        }

        private static object Scalar(SqlCeConnection conn, string sql, params object[] args)
        {
            using (var cmd = Command(conn, sql, args))
            {
                var value = cmd.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null) handler(this, args);
        }

        #endregion
    }
}
