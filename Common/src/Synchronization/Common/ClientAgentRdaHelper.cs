/*
 * Pulls download-only tables from a server into a local SQL Server CE database over Remote Data
 * Access, table by table, using a per-table anchor to fetch only changes since the last run.
 * Callers register tables through Add, then call Execute, which builds one session from the new
 * anchor and runs UpdateTable for each table. UpdateTable reads and writes the stored anchors and
 * runs local SQL through the shared SyncDbHelper. A table with no stored anchor is dropped and
 * pulled in full; otherwise deletes, updates and inserts are applied from temporary tables.
 */
using System;
using System.Data.SqlServerCe;
using System.Text;
using Microsoft.Synchronization.Data;

namespace Common.Synchronization.Common
{
    public class ClientAgentRdaHelper
    {

        #region Constructors

        /// <summary>
        /// The local connection string is used twice: by the SyncDbHelper for local SQL and by
        /// every SqlCeRemoteDataAccess instance as the target database.
        /// </summary>
        public ClientAgentRdaHelper(string rdaUrl, string localConnStr, SyncProxySettings proxySettings)
        {
            _syncTables = new System.Collections.Generic.List<SyncInfoItem>();
            _dbHelper = new SyncDbHelper(localConnStr);
            _rdaUrl = rdaUrl;
            _localConnStr = localConnStr;
            _proxySettings = proxySettings;
        }

        #endregion
        #region RDA Methods

        /// <summary>
        /// A new URL takes effect on the next Execute, since each table builds its own
        /// SqlCeRemoteDataAccess from _rdaUrl.
        /// </summary>
        public void SetUrl(string url)
        {
            _rdaUrl = url;
        }

        /// <summary>
        /// Returns the sum of inserted, updated and deleted rows over all registered tables. Tables
        /// are processed in the order they were added; an exception from one table stops the
        /// remaining ones, and tables already done keep their new anchors.
        /// </summary>
        public int Execute(string rdaConnStr, Guid clientId, SyncAnchor newAnchor)
        {
            // With nothing registered, the method returns 0 before the parameters are checked, so
            // an empty GUID or null anchor is not rejected in that case.
            if (_syncTables.Count == 0)
            {
                return 0;
            }

            var session = new SessionInfo
                {
                    RdaConnStr = rdaConnStr,
                    ClientId = clientId,
                    NewAnchor = GetBytesFromAnchor(newAnchor)
                };

            int itemsCount = 0;

            #region Checking parameters

            if (clientId.Equals(Guid.Empty) || newAnchor == null)
            {
                throw new Exception("Sync parameters not assigned for RDA!");
            }

            #endregion

            #region Sync

            try
            {
                foreach (SyncInfoItem item in _syncTables)
                {
                    // The helper connection is closed before each pull and again in the finally
                    // block.
                    _dbHelper.CloseConnection();
                    var stats = UpdateTable(item, session);
                    itemsCount += stats.Inserted + stats.Updated + stats.Deleted;
                }
            }
            finally
            {
                _dbHelper.CloseConnection();
            }
            #endregion
            return itemsCount;
        }

        /// <summary>
        /// Hex-encodes the 8 bytes at indexes Length-9 through Length-2, skipping the last byte.
        /// For a 10-byte anchor, i runs from 1 to 8, and bytes {0x00, 0x1a, …} become "0x001a…". A
        /// null anchor yields just "0x".
        /// </summary>
        private static string GetBytesFromAnchor(SyncAnchor anchor)
        {
            var hexStr = new StringBuilder(16);
            if (anchor != null)
            {
                for (int i = (anchor.Anchor.Length - 9); i < (anchor.Anchor.Length - 1); i++)
                {
                    hexStr.AppendFormat("{0:x2}", anchor.Anchor[i]);
                }
            }
            return "0x" + hexStr;
        }
        /// <summary>
        /// The new anchor is stored only after every step has succeeded, so a failure leaves the
        /// old anchor and the next run pulls the same range again.
        /// </summary>
        private RdaStatInfo UpdateTable(SyncInfoItem table, SessionInfo session)
        {
            var result = new RdaStatInfo();

            bool tableExists = _dbHelper.IsTableExist(table.Name);
            string tableAnchor = _dbHelper.GetTableAnchor(table.Name);

            // With no stored anchor, any local copy is dropped so that the full pull below
            // recreates it; "0x0" is the starting anchor.
            if (string.IsNullOrEmpty(tableAnchor))
            {
                if (tableExists)
                {
                    _dbHelper.DropTable(table.Name);
                    tableExists = false;
                }
                tableAnchor = "0x0";
            }
            var rda = new SqlCeRemoteDataAccess(_rdaUrl, "", "", _localConnStr)
                          {CompressionLevel = 6};

            if (_proxySettings != null && _proxySettings.UseProxy)
            {
                rda.InternetProxyServer = _proxySettings.ProxyHost + ":" + _proxySettings.ProxyPort;
                rda.InternetProxyLogin = _proxySettings.ProxyUserName;
                rda.InternetProxyPassword = _proxySettings.ProxyUserPassword;
            }
            try
            {
                if (tableExists)
                {
                    #region Exists before
                    // The anchors are compared as hex strings, so the table is skipped only when
                    // the stored text exactly matches the new anchor's text.
                    if (tableAnchor.Equals(session.NewAnchor))
                        return result;

                    try
                    {
                        _dbHelper.ExecQuery("set identity_insert " + table.Name + " on");
                    }
                    catch (SqlCeException ex)
                    {
                        // Only this specific HResult is tolerated; any other SqlCeException from
                        // turning on identity insert is rethrown.
                        if (ex.HResult != -2147217860)
                        {
                            throw;
                        }
                    }
                    //Deletes
                    _dbHelper.DropTable(table.Name + "_d");
                    // Placeholders in SyncSql: the table name, the change kind, the old anchor,
                    // the new anchor, the 1 or 0 flag, and the client id.
                    rda.Pull(table.Name + "_d", string.Format(SyncSql, table.Name, "Deletes", tableAnchor, session.NewAnchor, 1, session.ClientId), session.RdaConnStr, RdaTrackOption.TrackingOff);
                    try
                    {
                        _dbHelper.ExecQuery("alter table " + table.Name + "_d add primary key (id)");
                             // do delete.
                            result.Deleted = _dbHelper.ExecQuery("delete from " + table.Name + " where id in (select id from " + table.Name + "_d)");
                    }
                    finally
                    {
                        _dbHelper.DropTable(table.Name + "_d");
                    }
                    //update
                    _dbHelper.DropTable(table.Name + "_u");
                    rda.Pull(table.Name + "_u", string.Format(SyncSql, table.Name, "Updates", tableAnchor, session.NewAnchor, 1, session.ClientId), session.RdaConnStr, RdaTrackOption.TrackingOff);
                    try
                    {
                        _dbHelper.ExecQuery("alter table " + table.Name + "_u add primary key (id)");
                        // An update is applied by deleting the existing row with the same id and
                        // reinserting the pulled row. This relies on the pulled table having the
                        // same column order as the local one, since the insert uses select *.
                        _dbHelper.ExecQuery("delete from " + table.Name + " where id in (select id from " + table.Name + "_u)");
                        result.Updated = _dbHelper.ExecQuery("insert into " + table.Name + " select * from " + table.Name + "_u");
                    }
                    finally
                    {
                        _dbHelper.DropTable(table.Name + "_u");
                    }

                    //inserts
                    _dbHelper.DropTable(table.Name + "_i");
                    rda.Pull(table.Name + "_i", string.Format(SyncSql, table.Name, "Inserts", tableAnchor, session.NewAnchor, 1, session.ClientId), session.RdaConnStr, RdaTrackOption.TrackingOff);
                    try
                    {
                        _dbHelper.ExecQuery("alter table " + table.Name + "_i add primary key (id)");
                        // Deleting first means an insert whose id already exists locally replaces
                        // that row instead of duplicating it.
                        _dbHelper.ExecQuery("delete from " + table.Name + " where id in (select id from " + table.Name + "_i)");
                        result.Inserted = _dbHelper.ExecQuery("insert into " + table.Name + " select * from " + table.Name + "_i");
                    }
                    finally
                    {
                        _dbHelper.DropTable(table.Name + "_i");
                    }


                    #endregion
                }
                else
                {
                    #region First time
                    // First time sync. Just use normal SqlCeRda.Pull.
                    rda.Pull(table.Name, string.Format(SyncSql, table.Name, "Inserts", "0x0", session.NewAnchor, 0, session.ClientId), session.RdaConnStr, RdaTrackOption.TrackingOff);
                    // In the full pull, the rows come from the "Inserts" procedure with anchor
                    // "0x0" and flag 0. The table's extra DDL statements then run in list order.
                    _dbHelper.ExecQuery("alter table " + table.Name + " add primary key (id)");
                    foreach (string statement in table.DDL)
                    {
                        _dbHelper.ExecQuery(statement);
                    }
                    #endregion
                }
                _dbHelper.SetTableAnchor(table.Name, session.NewAnchor);
            }
            finally
            {
                rda.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Returns false without registering when the group name, lowercased, is not "rda". Throws
        /// when an rda-group table is not download-only. The same item can be added twice and is
        /// then pulled twice.
        /// </summary>
        public bool Add(SyncInfoItem tblInfo)
        {
            if (!tblInfo.GroupName.ToLower().Equals(RdaGroup)) return false;
            if (tblInfo.Type != SyncDirection.DownloadOnly)
            {
                throw new Exception("RDA supported only Download type!");
            }
            _syncTables.Add(tblInfo);
            return true;
        }
        #endregion

        #region Structures

        private struct SessionInfo
        {
            public string RdaConnStr { get; set; }

            public Guid ClientId { get; set; }

            public string NewAnchor { get; set; }
        }

        /// <summary>
        /// Row counts returned by ExecQuery for each change kind. Inserted stays 0 when the
        /// full-pull path is taken.
        /// </summary>
        private struct RdaStatInfo
        {
            public int Inserted { get; set; }
            public int Updated { get; set; }
            public int Deleted { get; set; }
        }
        #endregion

        #region Privates
        private const string RdaGroup = "rda";

        // ReSharper disable once RedundantVerbatimPrefix
        private const string SyncSql = @"exec sp_sync_{0}_selectIncremental{1} {2}, {3}, {4}, null, '{5}'";

        private string _rdaUrl;
        private readonly string _localConnStr;
        private readonly SyncProxySettings _proxySettings;

        private readonly System.Collections.Generic.List<SyncInfoItem> _syncTables;
        private readonly SyncDbHelper _dbHelper;

        #endregion
    }
}
