// Stand-in for the Sync Framework's data types (Microsoft.Synchronization.Data, Sync Services
// for ADO.NET), which no package serves. Only the members ClientAgent, WebServiceProxy,
// SyncContextSurrogate, ClientAgentRdaHelper, ServiceProxy and the office server stand-in use.
// Everything here that travels over SOAP has a parameterless constructor and public get/set
// properties, so XmlSerializer reads and writes it.
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Microsoft.Synchronization.Data
{
    public enum SyncDirection
    {
        Bidirectional,
        DownloadOnly,
        UploadOnly,
        Snapshot
    }

    public enum TableCreationOption
    {
        DropExistingOrCreateNewTable
    }

    public enum ResolveAction
    {
        ServerWins,
        ClientWins,
        FireEvent
    }

    public class SyncConflictResolver
    {
        public ResolveAction ClientDeleteServerUpdateAction { get; set; }
        public ResolveAction ClientInsertServerInsertAction { get; set; }
        public ResolveAction ClientUpdateServerDeleteAction { get; set; }
        public ResolveAction ClientUpdateServerUpdateAction { get; set; }
    }

    /// <summary>An opaque anchor; only the server reads its bytes.</summary>
    public class SyncAnchor
    {
        public byte[] Anchor { get; set; }
    }

    public class SyncParameter
    {
        public SyncParameter() { }

        public SyncParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class SyncParameterCollection : Collection<SyncParameter>
    {
        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        public SyncParameter this[string name]
        {
            get { return Find(name); }
        }

        public void Add(string name, object value)
        {
            Add(new SyncParameter(name, value));
        }

        private SyncParameter Find(string name)
        {
            foreach (SyncParameter p in this)
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) return p;
            return null;
        }
    }

    public class SyncSession
    {
        public SyncSession()
        {
            SyncParameters = new SyncParameterCollection();
        }

        public Guid ClientId { get; set; }
        public int OriginatorId { get; set; }
        public SyncParameterCollection SyncParameters { get; set; }
    }

    public class SyncGroupProgress
    {
        public int TotalChangesPending { get; set; }
        public int TotalChangesApplied { get; set; }
        public int TotalChangesFailed { get; set; }
    }

    public class SyncTableMetadata
    {
        public string TableName { get; set; }
        public SyncDirection SyncDirection { get; set; }
        /// <summary>Null until the table's first download: the server then sends every row.</summary>
        public SyncAnchor LastReceivedAnchor { get; set; }
    }

    public class SyncGroupMetadata
    {
        public SyncGroupMetadata()
        {
            TablesMetadata = new Collection<SyncTableMetadata>();
        }

        public string GroupName { get; set; }
        public SyncAnchor NewAnchor { get; set; }
        public Collection<SyncTableMetadata> TablesMetadata { get; set; }
    }

    public class SyncContext
    {
        public int BatchCount { get; set; }
        public DataSet DataSet { get; set; }
        public SyncGroupProgress GroupProgress { get; set; }
        public SyncAnchor MaxAnchor { get; set; }
        public SyncAnchor NewAnchor { get; set; }
        public int OriginatorId { get; set; }
    }

    /// <summary>
    /// Empty tables (columns, types, primary key) as the server has them. A column's
    /// ExtendedProperties["SqlType"], when present, is the SQL type to declare on the client.
    /// </summary>
    public class SyncSchema
    {
        public DataSet SchemaDataSet { get; set; }
    }

    public class SyncServerInfo
    {
        public string ServerName { get; set; }
    }

    public class SyncStatistics
    {
        public DateTime SyncStartTime { get; set; }
        public DateTime SyncCompleteTime { get; set; }
        public int TotalChangesUploaded { get; set; }
        public int UploadChangesApplied { get; set; }
        public int TotalChangesDownloaded { get; set; }
        public int DownloadChangesApplied { get; set; }
    }
}
