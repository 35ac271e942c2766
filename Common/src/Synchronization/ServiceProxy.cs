using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Common.Synchronization.Common;
using Microsoft.Synchronization.Data;

namespace Common.Synchronization
{
    /// <summary>
    /// The remote sync provider: every call goes to the office server through the web service
    /// proxy. A failed call is kept in Error and thrown on. The change sets travel as strings
    /// (SyncContextSurrogate.DataSet): XmlSerializer's form of a DataSet, schema plus diffgram,
    /// which keeps each row's state (added, modified, deleted).
    /// </summary>
    public class ServiceProxy : ServerSyncProvider
    {
        private readonly WebServiceProxy _ws;

        public ServiceProxy(WebServiceProxy ws)
        {
            _ws = ws;
        }

        public Exception Error { get; set; }

        public void SetUrl(string url)
        {
            _ws.Url = url;
        }

        /// <summary>Cancels the call in progress; it then fails with an error.</summary>
        public void Abort()
        {
            _ws.Abort();
        }

        public SyncInfo GetSyncInfo(SyncSession syncSession)
        {
            return Call(() => _ws.GetSyncInfo(syncSession));
        }

        public override SyncSchema GetSchema(Collection<string> tableNames, SyncSession syncSession)
        {
            return Call(() => _ws.GetSchema(tableNames.ToArray(), syncSession));
        }

        public override SyncContext GetChanges(SyncGroupMetadata groupMetadata, SyncSession syncSession)
        {
            return Call(() =>
            {
                var surrogate = _ws.GetChanges(groupMetadata, syncSession);
                var context = surrogate.GetContext();
                context.DataSet = FromString(surrogate.DataSet);
                return context;
            });
        }

        public override SyncContext ApplyChanges(SyncGroupMetadata groupMetadata, DataSet dataSet, SyncSession syncSession)
        {
            return Call(() => _ws.ApplyChanges(groupMetadata, ToString(dataSet), syncSession).GetContext());
        }

        public override SyncServerInfo GetServerInfo(SyncSession syncSession)
        {
            return Call(() => _ws.GetServerInfo(syncSession));
        }

        private T Call<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (Exception e)
            {
                Error = e;
                throw;
            }
        }

        private static string ToString(DataSet dataSet)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(DataSet)).Serialize(writer, dataSet ?? new DataSet());
            return writer.ToString();
        }

        private static DataSet FromString(string dataSet)
        {
            if (string.IsNullOrEmpty(dataSet)) return new DataSet();
            return (DataSet)new XmlSerializer(typeof(DataSet)).Deserialize(new StringReader(dataSet));
        }
    }
}
