/*
 * Runs a client-side synchronization session between a local SQL Server Compact database and a web
 * service, and reports progress in CurrentState as it goes. The constructor wires a local
 * provider, a remote ServiceProxy and the RDA helper. Provider events refresh the status text, run
 * extra DDL after a table is created, and record the newest anchor. On Initializing, the agent
 * sends the credentials and assembly version as sync parameters, fetches SyncInfo, sets the device
 * clock and builds the table list once. On Ending, if the proxy reported no error, the tables
 * claimed by the RDA helper are applied using the stored anchor.
 */
using System;
using Microsoft.Synchronization;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.SqlServerCe;
using Common.Classes;
using Common.Synchronization.Common;
using System.Collections.Generic;
using System.Reflection;

namespace Common.Synchronization
{
    public class ClientAgent : SyncAgent
    {
        private const string SyncParamUserName = "@sync_user_name";
        private const string SyncParamPassword = "@sync_user_pass";
        private const string SyncParamVersion = "@sync_user_version";

        /// <summary>
        /// Server-supplied table list and server info; stays null until the first Initializing, so
        /// lookups fall back to raw names until then.
        /// </summary>
        private SyncInfo _syncInfo;
        private string _hostName;
        private readonly ClientAgentRdaHelper _rdaHelper;
        private string GetSyncUrl(string hostName)
        {
            return string.Format("http://{0}/service.asmx", HostName);
        }
        private string GetSyncUrl()
        {
            return GetSyncUrl(HostName);
        }
        private string GetRdaUrl()
        {
            return string.Format("http://{0}/sqlcesa35.dll", HostName);
            
        }

        /// <summary>
        /// Overwritten by each ChangesApplied event, so Ending passes the last group's anchor to
        /// the RDA helper.
        /// </summary>
        private SyncAnchor _newSyncAnchor; 
        /// <summary>
        /// Makes the table configuration happen once per agent instance, even though Initializing
        /// fires on every Synchronize call.
        /// </summary>
        private bool _isInitialized = false;


        /// <summary>
        /// Caches groups by name so tables sharing a group name share one SyncGroup object.
        /// </summary>
        readonly Dictionary<string, SyncGroup> _syncGroups=new Dictionary<string, SyncGroup>();

        public ClientAgent(AppSession appSession)
        {
            CurrentState = "";
            // HostName is still empty here, so the RDA URL starts as localhost until the HostName
            // setter replaces it.
            _rdaHelper = new ClientAgentRdaHelper(GetRdaUrl(), appSession.ConnectionString, null);
            // On conflicts the server wins, except when both sides inserted the same row; that
            // case raises the provider's conflict event.
            var clientSyncProvider =
             new SqlCeClientSyncProvider(appSession.ConnectionString, true)
             {
                 RetentionInDays = 30,
                 ConflictResolver =
                 {
                     ClientDeleteServerUpdateAction = ResolveAction.ServerWins,
                     ClientInsertServerInsertAction = ResolveAction.FireEvent,
                     ClientUpdateServerDeleteAction = ResolveAction.ServerWins,
                     ClientUpdateServerUpdateAction = ResolveAction.ServerWins
                 },
             };

            clientSyncProvider.SchemaCreated += SyncProviderSchemaCreated;
            clientSyncProvider.ChangesApplied += SyncProviderChangesApplied;
            clientSyncProvider.ApplyingChanges += SyncProviderApplyingChanges;
            clientSyncProvider.CreatingSchema += SyncProviderCreatingSchema;
            clientSyncProvider.SelectingChanges += SyncProviderSelectingChanges;
            clientSyncProvider.ChangesSelected += SyncProviderChangesSelected;
            // RemoteProvider must stay a ServiceProxy, because HostName, ResetError, IsErrorExists
            // and GetSyncInfo all cast it.
            LocalProvider = clientSyncProvider;
            RemoteProvider = GetProxy();
            StateChanged += ClientSyncAgentStateChanged;
        }

        /// <summary>
        /// Linear search by exact name; an unknown table, or a call before SyncInfo is loaded,
        /// returns the table name itself.
        /// </summary>
        private string GetTableDescr(string tableName)
        {
            if (_syncInfo != null)
            {
                foreach (var item in _syncInfo.ItemsInfo)
                {
                    if (item.Name.Equals(tableName)) return item.Descr;
                }
            }
            return tableName;
        }

        public int GetTablesCount()
        {
            return _syncInfo == null ? 0 : _syncInfo.ItemsInfo.Count;
        }
        private static string GetGroupDescr(string groupName)
        {
            // Only the group named DOC gets the documents label; every other name, including an
            // empty one, gets the reference-books label.
            return groupName.Equals("DOC") ? "Документы" : "Справочники";
        }
               
        void SyncProviderCreatingSchema(object sender, CreatingSchemaEventArgs e)
        {
            if (e.Table != null && e.Table.TableName != null)
                CurrentState = "Cоздание - '" + GetTableDescr(e.Table.TableName) + "'";
        }

        void SyncProviderSelectingChanges(object sender, SelectingChangesEventArgs e)
        {
            if (e.GroupMetadata != null && e.GroupMetadata.GroupName != null)
                CurrentState = "Отправка '" + GetGroupDescr(e.GroupMetadata.GroupName) +"'";

        }

        void SyncProviderApplyingChanges(object sender, ApplyingChangesEventArgs e)
        {
            if (e.GroupMetadata != null && e.GroupMetadata.GroupName != null)
                CurrentState = "Применение '" + GetGroupDescr(e.GroupMetadata.GroupName) +"'";

        }

        void SyncProviderChangesApplied(object sender, ChangesAppliedEventArgs e)
        {
            if (e.GroupMetadata != null
                && e.GroupMetadata.GroupName != null
                && e.Context != null
                && e.Context.GroupProgress != null)
            {
                // Uses the running total for the current group's progress, so the count shown
                // grows as more groups are applied.
                CurrentState = "Принято " + e.Context.GroupProgress.TotalChangesApplied + " изменений";
            }
            if (e.GroupMetadata != null)
            {
                // Recorded even when the group name or progress is missing, so the anchor is never
                // skipped because of a status-text check.
                _newSyncAnchor = e.GroupMetadata.NewAnchor;
            }
        }

        void SyncProviderChangesSelected(object sender, ChangesSelectedEventArgs e)
        {
            if (e.GroupMetadata != null
                && e.GroupMetadata.GroupName != null
                && e.Context != null
                && e.Context.GroupProgress != null)
            {
                CurrentState = "Отправлено " + e.Context.GroupProgress.TotalChangesPending + " изменений";
            }
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string HostName
        {
            get
            {
                // A null or empty value falls back to localhost, so the URL builders always get a
                // host.
                return (string.IsNullOrEmpty(_hostName) ? "localhost" : _hostName);
            }
            set
            {
                // Assigning the host rebuilds both the web service URL and the RDA URL so they
                // never point at different hosts.
                _hostName = value;
                ((ServiceProxy) RemoteProvider).SetUrl(GetSyncUrl());
                _rdaHelper.SetUrl(GetRdaUrl());
            }
        }

        private SyncProvider GetProxy()
        {
           var wsProxy = new global::Common.Synchronization.WebServiceProxy(GetSyncUrl());
           wsProxy.AuthHeaderValue = new AuthHeader {Username = UserName, Password = Password};
           return new ServiceProxy(wsProxy);
        }

         public void ResetError()
        {
            ((ServiceProxy) RemoteProvider).Error = null;
        }

        /// <summary>
        /// Updates the value when the parameter already exists, which keeps repeated sessions from
        /// adding the same name twice.
        /// </summary>
        private void ResetConfParam(string name, string value)
        {
            if (Configuration.SyncParameters.Contains(name))
            {
                Configuration.SyncParameters[name].Value = value;
            }
            else
            {
                Configuration.SyncParameters.Add(name, value);
            }
        }

        /// <summary>
        /// Runs on every Initializing, so a change to UserName or Password takes effect on the next
        /// session.
        /// </summary>
        private void SetInitial()
        {
            ResetConfParam(SyncParamUserName, UserName);
            ResetConfParam(SyncParamPassword, Password);
            ResetConfParam(SyncParamVersion, Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

        private bool IsErrorExists()
        {
            return ((ServiceProxy) RemoteProvider).Error != null;
        }

        private SyncInfo GetSyncInfo(SyncSession syncSession)
        {
            return ((ServiceProxy) RemoteProvider).GetSyncInfo(syncSession);
        }

        /// <summary>
        /// Returns null when SyncInfo is not loaded or has no item with that exact name.
        /// </summary>
        private SyncInfoItem GetSyncItem(string itemName)
        {
            SyncInfoItem result = null;
            if (_syncInfo != null)
            {
                foreach (var item in _syncInfo.ItemsInfo)
                {
                    if (!item.Name.Equals(itemName)) continue;
                    result = item;
                    break;
                }
            }
            return result;
        }

        void SyncProviderSchemaCreated(object sender, SchemaCreatedEventArgs e)
        {
                // Tables without a SyncInfo entry get no extra statements.
                var syncInfoItem = GetSyncItem(e.Table.TableName);
              if (syncInfoItem == null) return;  
              foreach (string statement in syncInfoItem.DDL)
              {
                         var command = e.Connection.CreateCommand();
                         // Each statement joins the provider's transaction, so the extra DDL
                         // commits or rolls back together with the table creation.
                         command.Transaction = e.Transaction;
                         command.CommandText = statement;
                         command.ExecuteNonQuery();
                }
        }

        public string CurrentState { get; set; }

        void ClientSyncAgentStateChanged(object sender, SessionStateChangedEventArgs e)
        {
            switch (e.SessionState)
            {
                case SyncSessionState.Ending:
                    // When the proxy recorded an error, the RDA step is skipped entirely.
                    if (!IsErrorExists())
                    {
                        CurrentState= "Применение 'Регистры'";
                        // RDA work uses the anchor captured in ChangesApplied and the session's
                        // client id; its applied count is added to the download statistics.
                        var applyAdded = _rdaHelper.Execute(_syncInfo.ServerInfo, e.SyncSession.ClientId, _newSyncAnchor);
                        SyncStatistics.DownloadChangesApplied += applyAdded;
                        CurrentState = "Принято " + applyAdded + " изменений";
                        CurrentState = "Синхронизация успешно завершена";
                    }
                    else
                    {
                        CurrentState = "Синхронизация завершена с ошибками";
                    }
                    break;
                case SyncSessionState.Initializing:
                    CurrentState = "Обмен данными с сервером...";
                    SetInitial();
                    // Clears the previous session's proxy error before this session starts, so the
                    // Ending check reflects only this session.
                    ResetError();
                    if (!_isInitialized)
                    {
                        CurrentState = "Получение служебной информации...";
                        _syncInfo = GetSyncInfo(e.SyncSession);
                        // The clock is set only during this first initialization, not on every
                        // session.
                        SetServerTime(_syncInfo.ServerTime);

                        foreach(SyncInfoItem item in _syncInfo.ItemsInfo)
                        {
                            // Items the RDA helper accepts are left out of the sync table
                            // configuration and handled only at Ending.
                            if (_rdaHelper.Add(item)) continue;
                            var syncTable = Configuration.SyncTables.Add(item.Name);
                            // Every sync table is dropped and recreated on the client when its
                            // schema is first applied.
                            syncTable.CreationOption = TableCreationOption.DropExistingOrCreateNewTable;
                            syncTable.SyncDirection = item.Type;
                            // Tables with an empty group name stay ungrouped; any other name is
                            // mapped to a shared group through GetGroup.
                            if (item.GroupName != string.Empty)
                            {
                                syncTable.SyncGroup = GetGroup(item.GroupName);
                            }
                        }
                        _isInitialized = true;    
                    }
                    
                    break;
               
            }
        }

        private static void SetServerTime(string dateTime)
        {
            try
            {
                // Parses with the invariant culture and ignores surrounding whitespace.
                DateTime dateTimeResult= DateTime.ParseExact(dateTime, "yyyyMMdd Hmmss",
                                                     System.Globalization.DateTimeFormatInfo.InvariantInfo,
                                                     System.Globalization.DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite);

                // Any parsing or clock-setting failure is swallowed, so synchronization goes on
                // with the device clock unchanged.
                WndApiHelper.SetLocalTime(dateTimeResult);
            }
            catch
            {
            }
        }

        private SyncGroup GetGroup(string groupName)
        {
            // Creates the group the first time a name is seen; later calls return that same
            // instance.
            if (!_syncGroups.ContainsKey(groupName)) _syncGroups.Add(groupName, new SyncGroup(groupName));
            return _syncGroups[groupName];
        }
    }
}
