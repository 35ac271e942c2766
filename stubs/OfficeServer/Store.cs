// Stand-in for the office server's database and its sync procedures (the real server kept the
// agents' data in SQL Server behind the sync web service): an SQLite file built from seed.sql.
// Every data table gets server columns: sv_ver (version of the last write), sv_cver (version of
// the insert), sv_orig (the client whose upload made the last write) and sv_user (the agent a row
// belongs to; null = every agent). Triggers stamp them from one counter on every write, whoever
// makes it, and keep deleted keys in sv_tomb, so every answer is computed from the data.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Common.Synchronization.Common;
using Microsoft.Synchronization.Data;
using Mono.Data.Sqlite;

namespace OfficeServer
{
    /// <summary>An error the client is told about (as a SOAP fault or an RDA error).</summary>
    public class SyncFault : Exception
    {
        public SyncFault(string message) : base(message) { }
    }

    internal class ColumnInfo
    {
        public string Name;
        public string SqlType;
        public bool NotNull;
    }

    internal class TableInfo
    {
        public string Name;
        public string Group;
        public SyncDirection Direction;
        /// <summary>The columns the handheld has (no sv_ columns), in table order.</summary>
        public List<ColumnInfo> Columns = new List<ColumnInfo>();
        public List<string> Keys = new List<string>();
    }

    internal class Store : IDisposable
    {
        private readonly SqliteConnection _conn;
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly object _lock = new object();

        public Store(string dataFile, string seedFile)
        {
            bool create = !File.Exists(dataFile);
            _conn = new SqliteConnection("Data Source=" + dataFile + ";BinaryGUID=False");
            _conn.Open();
            if (!create) return;
            try
            {
                using (var tx = _conn.BeginTransaction())
                {
                    Exec(File.ReadAllText(seedFile));
                    Prepare();
                    tx.Commit();
                }
            }
            catch
            {
                _conn.Dispose();
                SqliteConnection.ClearAllPools();
                File.Delete(dataFile);
                throw;
            }
        }

        public void Dispose()
        {
            _conn.Dispose();
        }

        #region Preparation of the seed

        private void Prepare()
        {
            Exec("create table sv_state (ver integer not null, orig nvarchar(40), usr nvarchar(50))");
            Exec("insert into sv_state values (1, null, null)");
            Exec("create table sv_tomb (tbl nvarchar(50) not null, k1, k2, ver integer not null, orig nvarchar(40), usr nvarchar(50))");
            foreach (string table in Query("select name from sv_items order by id", null).Select(r => (string)r[0]).ToList())
            {
                var names = Query("pragma table_info(" + table + ")", null).Select(r => (string)r[1]).ToList();
                foreach (var col in new[] { "sv_ver integer", "sv_cver integer", "sv_orig nvarchar(40)", "sv_user nvarchar(50) collate nocase" })
                {
                    if (!names.Contains(col.Split(' ')[0])) Exec("alter table " + table + " add column " + col);
                }
                Exec("update " + table + " set sv_ver = 1, sv_cver = 1");
                var keys = GetTable(table).Keys;
                string k2 = keys.Count > 1 ? "new." + keys[1] : "null";
                Exec(string.Format(@"create trigger sv_{0}_ins after insert on {0} begin
update sv_state set ver = ver + 1;
delete from sv_tomb where tbl = '{0}' and k1 is new.{1} and k2 is {2};
update {0} set sv_ver = (select ver from sv_state), sv_cver = (select ver from sv_state), sv_orig = (select orig from sv_state), sv_user = coalesce(new.sv_user, (select usr from sv_state)) where rowid = new.rowid;
end", table, keys[0], k2));
                Exec(string.Format(@"create trigger sv_{0}_upd after update on {0} when new.sv_ver is old.sv_ver begin
update sv_state set ver = ver + 1;
update {0} set sv_ver = (select ver from sv_state), sv_orig = (select orig from sv_state) where rowid = new.rowid;
end", table));
                Exec(string.Format(@"create trigger sv_{0}_del after delete on {0} begin
update sv_state set ver = ver + 1;
insert into sv_tomb values ('{0}', old.{1}, {2}, (select ver from sv_state), (select orig from sv_state), old.sv_user);
end", table, keys[0], k2.Replace("new.", "old.")));
            }
        }

        #endregion

        #region Sync service

        /// <summary>
        /// The agent named in the session's parameters, checked against sv_users; a password is
        /// checked when the client sends one. Anyone else gets a fault and no data.
        /// </summary>
        public string Authenticate(SyncSession session, string headerUser, string headerPass)
        {
            string user = Param(session, "@sync_user_name");
            string pass = Param(session, "@sync_user_pass");
            lock (_lock)
            {
                var rows = Query("select name, pass from sv_users where name = @p0", new object[] { user ?? "" });
                if (string.IsNullOrEmpty(user) || rows.Count == 0)
                    throw new SyncFault(string.Format("Пользователь '{0}' не зарегистрирован на сервере", user));
                string stored = rows[0][1] as string;
                if (!string.IsNullOrEmpty(stored) && !string.IsNullOrEmpty(pass) && stored != pass)
                    throw new SyncFault(string.Format("Неверный пароль пользователя '{0}'", user));
                if (!string.IsNullOrEmpty(headerUser) && !string.Equals(headerUser, user, StringComparison.OrdinalIgnoreCase))
                    throw new SyncFault(string.Format("Пользователь '{0}' не зарегистрирован на сервере", headerUser));
                if (!string.IsNullOrEmpty(stored) && !string.IsNullOrEmpty(headerPass) && stored != headerPass)
                    throw new SyncFault(string.Format("Неверный пароль пользователя '{0}'", user));
                return (string)rows[0][0];
            }
        }

        private static string Param(SyncSession session, string name)
        {
            if (session == null || session.SyncParameters == null || !session.SyncParameters.Contains(name)) return null;
            var value = session.SyncParameters[name].Value;
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public SyncInfo GetSyncInfo(string user)
        {
            lock (_lock)
            {
                // The token stands for the agent in the RDA pulls, which carry no credentials.
                string token = Guid.NewGuid().ToString("N");
                _tokens[token] = user;
                var info = new SyncInfo { ServerInfo = token, ServerTime = DateTime.Now.ToString("yyyyMMdd HHmmss", CultureInfo.InvariantCulture) };
                foreach (var r in Query("select id, name, group_name, direction, is_log, descr from sv_items order by id", null))
                {
                    var ddl = new Collection<string>();
                    foreach (var d in Query("select ddl from sv_item_ddl where item_id = @p0 order by ord", new[] { r[0] }))
                        ddl.Add((string)d[0]);
                    info.ItemsInfo.Add(new SyncInfoItem
                    {
                        Id = Convert.ToInt32(r[0]),
                        Name = (string)r[1],
                        GroupName = (string)r[2] ?? "",
                        Type = (SyncDirection)Enum.Parse(typeof(SyncDirection), (string)r[3]),
                        IsLogTable = Convert.ToBoolean(r[4]),
                        Descr = r[5] as string,
                        DDL = ddl
                    });
                }
                return info;
            }
        }

        public SyncSchema GetSchema(string[] tableNames)
        {
            lock (_lock)
            {
                var ds = new DataSet("Schema");
                foreach (var name in tableNames ?? new string[0])
                {
                    var dt = NewTable(GetItem(name), true);
                    ds.Tables.Add(dt);
                }
                return new SyncSchema { SchemaDataSet = ds };
            }
        }

        /// <summary>
        /// The rows of the group's tables written since the client's anchor (all rows when it has
        /// none) that belong to this agent or to all, except the client's own uploads, and the keys
        /// deleted since then. The new anchor is the counter at this moment.
        /// </summary>
        public SyncContextSurrogate GetChanges(SyncGroupMetadata meta, string user, Guid clientId)
        {
            lock (_lock)
            {
                using (var tx = _conn.BeginTransaction())
                {
                    long now = CurrentVersion();
                    var ds = new DataSet("Changes");
                    int count = 0;
                    foreach (var tm in meta.TablesMetadata)
                    {
                        var info = GetItem(tm.TableName);
                        if (info.Direction == SyncDirection.UploadOnly || info.Group.ToLower() == "rda")
                            throw new SyncFault("Таблица '" + tm.TableName + "' не передаётся на устройство");
                        long? last = tm.LastReceivedAnchor == null ? (long?)null : AnchorToVersion(tm.LastReceivedAnchor.Anchor);
                        var dt = NewTable(info, false);
                        ds.Tables.Add(dt);
                        string sql = string.Format("select {0}, sv_cver from {1} where (sv_user is null or sv_user = @p0) and sv_ver <= @p1", ColumnList(info), info.Name);
                        if (last.HasValue) sql += " and sv_ver > @p2 and (sv_orig is null or sv_orig <> @p3)";
                        foreach (var r in Query(sql, new object[] { user, now, last ?? 0, clientId.ToString() }))
                        {
                            var row = dt.NewRow();
                            for (int i = 0; i < dt.Columns.Count; i++) row[i] = ToType(r[i], dt.Columns[i].DataType);
                            dt.Rows.Add(row);
                            if (last.HasValue && Convert.ToInt64(r[dt.Columns.Count]) <= last.Value)
                            {
                                row.AcceptChanges();
                                row.SetModified();
                            }
                            count++;
                        }
                        if (!last.HasValue) continue;
                        foreach (var r in Query("select k1, k2 from sv_tomb where tbl = @p0 and ver > @p1 and ver <= @p2 and (orig is null or orig <> @p3) and (usr is null or usr = @p4)",
                            new object[] { info.Name, last.Value, now, clientId.ToString(), user }))
                        {
                            var row = dt.NewRow();
                            for (int k = 0; k < info.Keys.Count; k++) row[info.Keys[k]] = ToType(r[k], dt.Columns[info.Keys[k]].DataType);
                            dt.Rows.Add(row);
                            row.AcceptChanges();
                            row.Delete();
                            count++;
                        }
                    }
                    tx.Commit();
                    return new SyncContextSurrogate
                    {
                        DataSet = Soap.DataSetToString(ds),
                        NewAnchor = new SyncAnchor { Anchor = VersionToAnchor(now) },
                        GroupProgress = new SyncGroupProgress { TotalChangesPending = count }
                    };
                }
            }
        }

        /// <summary>
        /// Keeps the agent's uploaded rows. A received document still in state 0 (new) is stored as
        /// sent to the server (1), a change made by the server, so it goes back to the handheld.
        /// </summary>
        public SyncContextSurrogate ApplyChanges(string changeSet, string user, Guid clientId)
        {
            var ds = Soap.DataSetFromString(changeSet);
            int applied = 0;
            lock (_lock)
            {
                using (var tx = _conn.BeginTransaction())
                {
                    Exec("update sv_state set orig = @p0, usr = @p1", clientId.ToString(), user);
                    foreach (DataTable dt in ds.Tables)
                    {
                        var info = GetItem(dt.TableName);
                        if (info.Direction == SyncDirection.DownloadOnly || info.Direction == SyncDirection.Snapshot)
                            throw new SyncFault("Таблица '" + dt.TableName + "' не принимается с устройства");
                        var cols = info.Columns.Where(c => dt.Columns.Contains(c.Name)).Select(c => c.Name).ToList();
                        string keyWhere = string.Join(" and ", info.Keys.Select((k, i) => k + " = @k" + i));
                        string owner = " and (sv_user is null or sv_user = @u)";
                        foreach (DataRow row in dt.Rows)
                        {
                            var version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                            var cmd = Command("", null);
                            cmd.Parameters.AddWithValue("@u", user);
                            for (int k = 0; k < info.Keys.Count; k++) cmd.Parameters.AddWithValue("@k" + k, row[info.Keys[k], version]);
                            if (row.RowState == DataRowState.Deleted)
                            {
                                cmd.CommandText = "delete from " + info.Name + " where " + keyWhere + owner;
                                applied += cmd.ExecuteNonQuery();
                                continue;
                            }
                            for (int i = 0; i < cols.Count; i++) cmd.Parameters.AddWithValue("@c" + i, row[cols[i]]);
                            cmd.CommandText = string.Format("update {0} set {1} where {2}{3}", info.Name,
                                string.Join(", ", cols.Select((c, i) => c + " = @c" + i)), keyWhere, owner);
                            if (cmd.ExecuteNonQuery() == 0)
                            {
                                cmd.CommandText = string.Format("insert into {0} ({1}) values ({2})", info.Name,
                                    string.Join(", ", cols), string.Join(", ", cols.Select((c, i) => "@c" + i)));
                                cmd.ExecuteNonQuery();
                            }
                            applied++;
                            if (cols.Contains("state") && (row["state"] == DBNull.Value || Convert.ToInt32(row["state"]) == 0))
                            {
                                Exec("update sv_state set orig = null");
                                cmd.CommandText = "update " + info.Name + " set state = 1 where " + keyWhere;
                                cmd.ExecuteNonQuery();
                                Exec("update sv_state set orig = @p0", clientId.ToString());
                            }
                        }
                    }
                    Exec("update sv_state set orig = null, usr = null");
                    tx.Commit();
                }
            }
            return new SyncContextSurrogate { GroupProgress = new SyncGroupProgress { TotalChangesApplied = applied } };
        }

        #endregion

        #region Remote data access

        /// <summary>
        /// Answers sp_sync_{table}_selectIncremental{Inserts|Updates|Deletes} {last}, {new}, {0|1}:
        /// inserts are the rows created in (last, new] (every row up to new on a first pull),
        /// updates the older rows written in (last, new], deletes the keys deleted in (last, new].
        /// </summary>
        public DataTable Pull(string sql, string token)
        {
            lock (_lock)
            {
                string user;
                if (token == null || !_tokens.TryGetValue(token, out user))
                    throw new SyncFault("Сеанс синхронизации не найден");
                var m = System.Text.RegularExpressions.Regex.Match(sql ?? "",
                    @"^\s*exec\s+sp_sync_(\w+?)_selectIncremental(Inserts|Updates|Deletes)\s+0x([0-9a-fA-F]*)\s*,\s*0x([0-9a-fA-F]*)\s*,\s*([01])\s*,\s*null\s*,\s*'[^']*'\s*$");
                // Only this one exec statement form is answered, and any other SQL text gives a
                // fault; SQL Server would run whatever statement it is sent.
                if (!m.Success) throw new SyncFault("Неизвестный запрос: " + sql);
                var info = GetItem(m.Groups[1].Value);
                if (info.Group.ToLower() != "rda") throw new SyncFault("Таблица '" + info.Name + "' не передаётся через RDA");
                long last = HexToVersion(m.Groups[3].Value), next = HexToVersion(m.Groups[4].Value);
                bool incremental = m.Groups[5].Value == "1";
                string kind = m.Groups[2].Value;
                var dt = NewTable(info, false);
                string where = "(sv_user is null or sv_user = @p0) and ";
                if (kind == "Deletes")
                {
                    dt = new DataTable(info.Name);
                    var key = info.Columns.First(c => c.Name == info.Keys[0]);
                    var col = dt.Columns.Add(key.Name, TypeOfSql(key.SqlType));
                    col.ExtendedProperties["SqlType"] = key.SqlType;
                    foreach (var r in Query("select k1 from sv_tomb where tbl = @p1 and ver > @p2 and ver <= @p3 and (usr is null or usr = @p0)", new object[] { user, info.Name, last, next }))
                        dt.Rows.Add(ToType(r[0], col.DataType));
                    return dt;
                }
                if (kind == "Updates") where += "sv_ver > @p1 and sv_ver <= @p2 and sv_cver <= @p1";
                else if (incremental) where += "sv_cver > @p1 and sv_cver <= @p2";
                else where += "sv_cver <= @p2";
                foreach (var r in Query(string.Format("select {0} from {1} where {2}", ColumnList(info), info.Name, where), new object[] { user, last, next }))
                {
                    var row = dt.NewRow();
                    for (int i = 0; i < dt.Columns.Count; i++) row[i] = ToType(r[i], dt.Columns[i].DataType);
                    dt.Rows.Add(row);
                }
                dt.AcceptChanges();
                return dt;
            }
        }

        #endregion

        #region Helpers

        private TableInfo GetItem(string name)
        {
            var item = Query("select name, group_name, direction from sv_items where name = @p0", new object[] { name ?? "" });
            if (item.Count == 0) throw new SyncFault("Таблица '" + name + "' не синхронизируется");
            var info = GetTable((string)item[0][0]);
            info.Group = (string)item[0][1];
            info.Direction = (SyncDirection)Enum.Parse(typeof(SyncDirection), (string)item[0][2]);
            return info;
        }

        private TableInfo GetTable(string name)
        {
            var info = new TableInfo { Name = name };
            var pk = new SortedList<long, string>();
            foreach (var r in Query("pragma table_info(" + name + ")", null))
            {
                string col = (string)r[1];
                if (col.StartsWith("sv_")) continue;
                info.Columns.Add(new ColumnInfo { Name = col, SqlType = (string)r[2], NotNull = Convert.ToInt64(r[3]) != 0 });
                if (Convert.ToInt64(r[5]) > 0) pk.Add(Convert.ToInt64(r[5]), col);
            }
            info.Keys = pk.Values.ToList();
            return info;
        }

        /// <summary>An empty table with the handheld's columns; the schema also carries not-null and the key.</summary>
        private static DataTable NewTable(TableInfo info, bool schema)
        {
            var dt = new DataTable(info.Name);
            foreach (var c in info.Columns)
            {
                var col = dt.Columns.Add(c.Name, TypeOfSql(c.SqlType));
                col.ExtendedProperties["SqlType"] = c.SqlType;
                if (schema) col.AllowDBNull = !c.NotNull;
            }
            if (schema) dt.PrimaryKey = info.Keys.Select(k => dt.Columns[k]).ToArray();
            return dt;
        }

        private static string ColumnList(TableInfo info)
        {
            return string.Join(", ", info.Columns.Select(c => c.Name));
        }

        internal static Type TypeOfSql(string sqlType)
        {
            string t = (sqlType ?? "").ToLowerInvariant();
            if (t.StartsWith("uniqueidentifier")) return typeof(Guid);
            if (t.StartsWith("datetime") || t.StartsWith("date")) return typeof(DateTime);
            if (t.StartsWith("smallint")) return typeof(short);
            if (t.StartsWith("tinyint")) return typeof(byte);
            if (t.StartsWith("bigint")) return typeof(long);
            if (t.StartsWith("int")) return typeof(int);
            if (t.StartsWith("bit")) return typeof(bool);
            if (t.StartsWith("float") || t.StartsWith("real")) return typeof(double);
            if (t.StartsWith("numeric") || t.StartsWith("decimal") || t.StartsWith("money")) return typeof(decimal);
            if (t.StartsWith("image") || t.StartsWith("varbinary") || t.StartsWith("binary")) return typeof(byte[]);
            // Every type not matched above falls to string, so time, smallmoney, smalldatetime and
            // sql_variant columns come out as strings here, where SqlClient gives TimeSpan,
            // decimal, DateTime and object. A datetimeoffset column matches the datetime prefix
            // and becomes DateTime rather than DateTimeOffset.
            return typeof(string);
        }

        private static object ToType(object value, Type type)
        {
            if (value == null || value == DBNull.Value) return DBNull.Value;
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(Guid)) return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
            if (type == typeof(DateTime) && value is string) return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private long CurrentVersion()
        {
            return Convert.ToInt64(Query("select ver from sv_state", null)[0][0]);
        }

        /// <summary>Anchors are 10 bytes: 0, the version as 8 big-endian bytes, 11 (the RDA helper reads bytes 1-8).</summary>
        internal static byte[] VersionToAnchor(long version)
        {
            var anchor = new byte[10];
            for (int i = 0; i < 8; i++) anchor[8 - i] = (byte)(version >> (8 * i));
            anchor[9] = 0x0B;
            return anchor;
        }

        internal static long AnchorToVersion(byte[] anchor)
        {
            if (anchor == null || anchor.Length < 9) return 0;
            long version = 0;
            for (int i = anchor.Length - 9; i < anchor.Length - 1; i++) version = (version << 8) | anchor[i];
            return version;
        }

        private static long HexToVersion(string hex)
        {
            return hex.Length == 0 ? 0 : long.Parse(hex, NumberStyles.HexNumber);
        }

        private SqliteCommand Command(string sql, object[] args)
        {
            var cmd = _conn.CreateCommand();
            cmd.CommandText = sql;
            if (args != null)
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        private int Exec(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args)) return cmd.ExecuteNonQuery();
        }

        private List<object[]> Query(string sql, object[] args)
        {
            var rows = new List<object[]>();
            using (var cmd = Command(sql, args))
            using (var r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    var values = new object[r.FieldCount];
                    r.GetValues(values);
                    rows.Add(values);
                }
            }
            return rows;
        }

        #endregion
    }
}
