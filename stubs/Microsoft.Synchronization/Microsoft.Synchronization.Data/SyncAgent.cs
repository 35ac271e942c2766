// Stand-in for the Sync Framework's client agent, configuration and provider bases (Sync Services
// for ADO.NET: SyncAgent, SyncTable, SyncGroup, ServerSyncProvider, ClientSyncProvider and the
// provider event arguments). SyncAgent.Synchronize really moves data between a client provider and
// a server provider, in the order the project's ClientAgent expects: Initializing, schema of the
// tables the client does not have yet, then per group upload and download, then Ending.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Microsoft.Synchronization.Data;

namespace Microsoft.Synchronization.Data
{
    public class SyncGroup
    {
        public SyncGroup(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; set; }
    }

    public class SyncTable
    {
        public SyncTable(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; set; }
        public TableCreationOption CreationOption { get; set; }
        public SyncDirection SyncDirection { get; set; }
        public SyncGroup SyncGroup { get; set; }
    }

    public class SyncTableCollection : IEnumerable<SyncTable>
    {
        private readonly List<SyncTable> _tables = new List<SyncTable>();

        public SyncTable Add(string tableName)
        {
            var table = new SyncTable(tableName);
            _tables.Add(table);
            return table;
        }

        public int Count
        {
            get { return _tables.Count; }
        }

        public IEnumerator<SyncTable> GetEnumerator()
        {
            return _tables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SyncConfiguration
    {
        public SyncConfiguration()
        {
            SyncParameters = new SyncParameterCollection();
            SyncTables = new SyncTableCollection();
        }

        public SyncParameterCollection SyncParameters { get; private set; }
        public SyncTableCollection SyncTables { get; private set; }
    }

    public abstract class SyncProvider
    {
    }

    /// <summary>The server side as the agent sees it (a web service proxy on the handheld).</summary>
    public abstract class ServerSyncProvider : SyncProvider
    {
        public abstract SyncSchema GetSchema(Collection<string> tableNames, SyncSession syncSession);
        public abstract SyncContext GetChanges(SyncGroupMetadata groupMetadata, SyncSession syncSession);
        public abstract SyncContext ApplyChanges(SyncGroupMetadata groupMetadata, DataSet dataSet, SyncSession syncSession);
        public abstract SyncServerInfo GetServerInfo(SyncSession syncSession);
    }

    /// <summary>The local store: keeps the client id, the anchors and the local changes.</summary>
    public abstract class ClientSyncProvider : SyncProvider
    {
        public abstract Guid ClientId { get; }
        /// <summary>True when the table exists and has been created by an earlier sync.</summary>
        public abstract bool IsTableReady(string tableName);
        public abstract void CreateSchema(SyncTable table, SyncSchema schema);
        public abstract SyncAnchor GetTableReceivedAnchor(string tableName);
        /// <summary>Selects the local changes of the group's upload tables.</summary>
        public abstract SyncContext GetChanges(SyncGroupMetadata groupMetadata, SyncSession syncSession);
        /// <summary>Forgets the local changes that the server has taken.</summary>
        public abstract void AcceptUploadedChanges(DataSet dataSet);
        /// <summary>Applies the server's changes and stores groupMetadata.NewAnchor per table.</summary>
        public abstract SyncContext ApplyChanges(SyncGroupMetadata groupMetadata, DataSet dataSet, SyncSession syncSession);
    }

    public class CreatingSchemaEventArgs : EventArgs
    {
        public SyncTable Table { get; set; }
        public SyncSchema Schema { get; set; }
    }

    public class SchemaCreatedEventArgs : EventArgs
    {
        public SyncTable Table { get; set; }
        public IDbConnection Connection { get; set; }
        public IDbTransaction Transaction { get; set; }
    }

    public class SelectingChangesEventArgs : EventArgs
    {
        public SyncGroupMetadata GroupMetadata { get; set; }
        public SyncSession Session { get; set; }
    }

    public class ChangesSelectedEventArgs : EventArgs
    {
        public SyncGroupMetadata GroupMetadata { get; set; }
        public SyncContext Context { get; set; }
    }

    public class ApplyingChangesEventArgs : EventArgs
    {
        public SyncGroupMetadata GroupMetadata { get; set; }
        public DataSet Changes { get; set; }
    }

    public class ChangesAppliedEventArgs : EventArgs
    {
        public SyncGroupMetadata GroupMetadata { get; set; }
        public SyncContext Context { get; set; }
    }
}

namespace Microsoft.Synchronization
{
    public enum SyncSessionState
    {
        Ready,
        Initializing,
        Synchronizing,
        Ending
    }

    public class SessionStateChangedEventArgs : EventArgs
    {
        public SessionStateChangedEventArgs(SyncSessionState state, SyncSession session)
        {
            SessionState = state;
            SyncSession = session;
        }

        public SyncSessionState SessionState { get; private set; }
        public SyncSession SyncSession { get; private set; }
    }

    public class SyncAgent
    {
        private readonly SyncConfiguration _configuration = new SyncConfiguration();

        public SyncProvider LocalProvider { get; set; }
        public SyncProvider RemoteProvider { get; set; }
        public SyncConfiguration Configuration
        {
            get { return _configuration; }
        }
        public SyncStatistics SyncStatistics { get; private set; }
        public SyncSessionState SessionState { get; private set; }

        public event EventHandler<SessionStateChangedEventArgs> StateChanged;

        public SyncStatistics Synchronize()
        {
            var local = (ClientSyncProvider)LocalProvider;
            var remote = (ServerSyncProvider)RemoteProvider;
            SyncStatistics = new SyncStatistics { SyncStartTime = DateTime.Now };
            // The parameters are the configuration's own collection: the Initializing handlers add
            // to it and use the session at once.
            var session = new SyncSession { ClientId = local.ClientId };
            session.SyncParameters = Configuration.SyncParameters;
            bool failed = true;
            try
            {
                ChangeState(SyncSessionState.Initializing, session);
                SessionState = SyncSessionState.Synchronizing;
                CreateSchema(local, remote, session);
                foreach (var group in GetGroups())
                {
                    Upload(local, remote, session, group.Key, group.Value);
                    Download(local, remote, session, group.Key, group.Value);
                }
                failed = false;
            }
            finally
            {
                try
                {
                    ChangeState(SyncSessionState.Ending, session);
                }
                catch
                {
                    if (!failed) throw;
                }
                finally
                {
                    SessionState = SyncSessionState.Ready;
                    SyncStatistics.SyncCompleteTime = DateTime.Now;
                }
            }
            return SyncStatistics;
        }

        private void ChangeState(SyncSessionState state, SyncSession session)
        {
            SessionState = state;
            var handler = StateChanged;
            if (handler != null) handler(this, new SessionStateChangedEventArgs(state, session));
        }

        private void CreateSchema(ClientSyncProvider local, ServerSyncProvider remote, SyncSession session)
        {
            var missing = new List<SyncTable>();
            var names = new Collection<string>();
            foreach (var table in Configuration.SyncTables)
            {
                if (local.IsTableReady(table.TableName)) continue;
                missing.Add(table);
                names.Add(table.TableName);
            }
            if (missing.Count == 0) return;
            var schema = remote.GetSchema(names, session);
            foreach (var table in missing)
                local.CreateSchema(table, schema);
        }

        /// <summary>Groups in the order their first table was added; a table without a group is its own.</summary>
        private List<KeyValuePair<string, List<SyncTable>>> GetGroups()
        {
            var groups = new List<KeyValuePair<string, List<SyncTable>>>();
            foreach (var table in Configuration.SyncTables)
            {
                string name = table.SyncGroup != null ? table.SyncGroup.GroupName : table.TableName;
                var group = groups.Find(g => g.Key == name);
                if (group.Value == null)
                {
                    group = new KeyValuePair<string, List<SyncTable>>(name, new List<SyncTable>());
                    groups.Add(group);
                }
                group.Value.Add(table);
            }
            return groups;
        }

        private static SyncGroupMetadata GetMetadata(ClientSyncProvider local, string groupName, List<SyncTable> tables, bool upload)
        {
            var meta = new SyncGroupMetadata { GroupName = groupName };
            foreach (var table in tables)
            {
                bool up = table.SyncDirection == SyncDirection.Bidirectional || table.SyncDirection == SyncDirection.UploadOnly;
                bool down = table.SyncDirection != SyncDirection.UploadOnly;
                if (upload ? !up : !down) continue;
                meta.TablesMetadata.Add(new SyncTableMetadata
                {
                    TableName = table.TableName,
                    SyncDirection = table.SyncDirection,
                    LastReceivedAnchor = upload || table.SyncDirection == SyncDirection.Snapshot ? null : local.GetTableReceivedAnchor(table.TableName)
                });
            }
            return meta;
        }

        private void Upload(ClientSyncProvider local, ServerSyncProvider remote, SyncSession session, string groupName, List<SyncTable> tables)
        {
            var meta = GetMetadata(local, groupName, tables, true);
            if (meta.TablesMetadata.Count == 0) return;
            var selected = local.GetChanges(meta, session);
            int pending = selected.GroupProgress.TotalChangesPending;
            if (pending == 0) return;
            var result = remote.ApplyChanges(meta, selected.DataSet, session);
            local.AcceptUploadedChanges(selected.DataSet);
            SyncStatistics.TotalChangesUploaded += pending;
            if (result != null && result.GroupProgress != null)
                SyncStatistics.UploadChangesApplied += result.GroupProgress.TotalChangesApplied;
        }

        private void Download(ClientSyncProvider local, ServerSyncProvider remote, SyncSession session, string groupName, List<SyncTable> tables)
        {
            var meta = GetMetadata(local, groupName, tables, false);
            if (meta.TablesMetadata.Count == 0) return;
            var changes = remote.GetChanges(meta, session);
            meta.NewAnchor = changes.NewAnchor;
            var applied = local.ApplyChanges(meta, changes.DataSet, session);
            SyncStatistics.TotalChangesDownloaded += applied.GroupProgress.TotalChangesPending;
            SyncStatistics.DownloadChangesApplied += applied.GroupProgress.TotalChangesApplied;
        }
    }
}
