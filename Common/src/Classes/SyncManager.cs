using System;
using System.IO;
using System.Threading;
using Common.Synchronization;

namespace Common.Classes
{
    /// <summary>
    /// Runs a synchronisation with the office server on a worker thread. Progress and completion
    /// are raised on the thread that called Synchronize (the UI thread), completion after success
    /// and after failure alike; LastError then holds the failure's message.
    /// </summary>
    public class SyncManager
    {
        private const int ProgressInterval = 200;

        private readonly AppSession _appSession;
        private SynchronizationContext _context;
        private Thread _thread;
        private ClientAgent _agent;
        private volatile bool _aborted;

        public event DisplaySyncProgress OnSyncProgress;
        public event EventHandler OnSyncComplete;

        public SyncManager(AppSession appSession)
        {
            _appSession = appSession;
        }

        public string LastError { get; private set; }

        /// <summary>
        /// Returns at once. The worker starts from the caller's message loop, so the progress
        /// dialog shown after this call is up before anything is reported.
        /// </summary>
        public void Synchronize(SyncConnType connType)
        {
            if (_thread != null && _thread.IsAlive)
                throw new InvalidOperationException("Синхронизация уже выполняется");
            LastError = null;
            _aborted = false;
            _context = SynchronizationContext.Current ?? new SynchronizationContext();
            _context.Post(delegate
            {
                _thread = new Thread(() => Run(connType)) { IsBackground = true, Name = "Sync" };
                _thread.Start();
            }, null);
        }

        public void Abort()
        {
            _aborted = true;
            var agent = _agent;
            if (agent != null)
                ((ServiceProxy)agent.RemoteProvider).Abort();
        }

        /// <summary>
        /// Deletes the user's database with everything not yet sent; the lists are emptied and the
        /// next synchronisation loads everything again.
        /// </summary>
        public void DeleteDb()
        {
            _appSession.DbHelper.DbProvider.DisposeConnection();
            string path = _appSession.DatabaseFilePath;
            if (File.Exists(path))
                File.Delete(path);
            _appSession.DbHelper.ReinitData();
        }

        private void Run(SyncConnType connType)
        {
            AppSettings settings = _appSession.AppSettings;
            string host = settings.DefaultServerHost;
            bool dialled = false;
            string lastState = null;
            Timer progress = null;
            try
            {
                if (connType == SyncConnType.LocalGprs || connType == SyncConnType.RemoteGprs)
                {
                    Report("Установка GPRS соединения...", host);
                    try
                    {
                        RASManager.DialUp(settings.ConnGprsEntry, string.Empty, string.Empty);
                        dialled = true;
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Не удалось установить GPRS соединение: " + e.Message, e);
                    }
                }
                // A new agent each time: its database follows the current user name and it reads
                // the server's table list once.
                var agent = new ClientAgent(_appSession) { UserName = settings.UserName, HostName = host };
                _agent = agent;
                progress = new Timer(delegate
                {
                    string state = agent.CurrentState ?? string.Empty;
                    if (state == lastState || state.Length == 0) return;
                    lastState = state;
                    Report(state, host);
                }, null, 0, ProgressInterval);
                agent.Synchronize();
                if (_aborted)
                    throw new Exception("Синхронизация прервана");
                settings.ValidTablesCount = agent.GetTablesCount();
            }
            catch (Exception e)
            {
                LastError = _aborted ? "Синхронизация прервана" : e.Message;
            }
            finally
            {
                if (progress != null)
                    progress.Dispose();
                if (_agent != null && _agent.CurrentState != lastState)
                    Report(_agent.CurrentState ?? string.Empty, host);
                _agent = null;
                if (dialled)
                {
                    try
                    {
                        RASManager.HangUp();
                    }
                    catch
                    {
                    }
                }
                _context.Post(delegate
                {
                    var handler = OnSyncComplete;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                }, null);
            }
        }

        private void Report(string state, string host)
        {
            var args = new SyncProgressArgs { StateMessage = state, Host = host };
            _context.Post(delegate
            {
                var handler = OnSyncProgress;
                if (handler != null)
                    handler(args);
            }, null);
        }
    }
}
