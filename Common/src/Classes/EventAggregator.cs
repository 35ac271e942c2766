using System;
using Common.DB;

namespace Common.Classes
{
    /// <summary>
    /// One place to listen to the database, the sync and the session. Listen forwards their
    /// events; handlers run in the order they were added, on the thread that raised the event
    /// (the sync raises its events on the thread that started it).
    /// </summary>
    public class EventAggregator
    {
        public event EventHandler OnSyncComplete;
        public event DisplaySyncProgress OnSyncProgress;
        public event EventHandler OnDataModelReloadData;
        public event EventHandler OnDataModelResetData;
        public event EventHandler<DataEventArgs> OnDataModelChanged;
        public event EventHandler<InputPanelEventArgs> OnInputPanelStateChanged;

        public void Listen(DbHelper dbHelper)
        {
            dbHelper.OnReloadData += delegate(object sender, EventArgs e) { Raise(OnDataModelReloadData, sender, e); };
            dbHelper.OnResetData += delegate(object sender, EventArgs e) { Raise(OnDataModelResetData, sender, e); };
            dbHelper.OnDataModelChanged += delegate(object sender, DataEventArgs e)
            {
                EventHandler<DataEventArgs> handler = OnDataModelChanged;
                if (handler != null)
                    handler(sender, e);
            };
        }

        public void Listen(SyncManager syncManager)
        {
            syncManager.OnSyncProgress += delegate(SyncProgressArgs e)
            {
                DisplaySyncProgress handler = OnSyncProgress;
                if (handler != null)
                    handler(e);
            };
            syncManager.OnSyncComplete += delegate(object sender, EventArgs e) { Raise(OnSyncComplete, sender, e); };
        }

        public void Listen(AppSession appSession)
        {
            appSession.OnInputPanelStateChanged += delegate(object sender, InputPanelEventArgs e)
            {
                EventHandler<InputPanelEventArgs> handler = OnInputPanelStateChanged;
                if (handler != null)
                    handler(sender, e);
            };
        }

        static void Raise(EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null)
                handler(sender, e);
        }
    }
}
