/*
 * Runs real synchronisations between an AppSession and an OfficeServer.Server that listens on a
 * free loopback port and keeps its data in a temporary folder. The constructor saves the registry
 * values the tests change, builds the session by setting its properties through reflection, and
 * wires the aggregator so that DbHelper.DataSyncComplete runs on completion. Dispose releases the
 * database, stops the server and writes the saved registry values back. Synchronize pumps the
 * Windows Forms message loop until OnSyncComplete fires and requires that it fire on the calling
 * thread. ServerExec edits the server's SQLite data and LocalScalar reads the device's SQL Server
 * Compact database, so a test can change one side and check the other.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Common.Classes;
using Common.DB;
using Microsoft.Win32;
using Mono.Data.Sqlite;
using NorviTor.Forms;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// Synchronisation against the office server stand-in, started here on a free loopback port
    /// with its own data built from seed.sql. The session is joined as AppSession.Init joins it
    /// for the sync: settings, the aggregator, DbHelper (reloaded first on completion) and the
    /// SyncManager.
    /// </summary>
    public class SyncTests : IDisposable
    {
        private const string SettingsKey = @"Software\NorviTor";
        /// <summary>
        /// These registry values are saved in the constructor and restored in Dispose, because the
        /// tests change them through AppSettings.
        /// </summary>
        private static readonly string[] SettingNames = { "UserName", "DefaultServerHost", "ValidTablesCount" };

        private readonly string _dir;
        private readonly object[] _savedSettings;
        private readonly OfficeServer.Server _server;
        private readonly AppSession _session;

        public SyncTests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "norvitor-sync-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                _savedSettings = SettingNames.Select(n => key.GetValue(n)).ToArray();

            // Port 0 lets the system pick a free port; the listener is stopped at once so that the
            // server can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new OfficeServer.Server(port, ServerData);

            _session = new AppSession(null);
            Set("AppSettings", new AppSettings());
            Set("EventAggregator", new EventAggregator());
            Set("DbHelper", new DbHelper(_session));
            Set("SyncManager", new SyncManager(_session));
            _session.EventAggregator.OnSyncComplete += _session.DbHelper.DataSyncComplete;
            _session.EventAggregator.Listen(_session.DbHelper);
            _session.EventAggregator.Listen(_session.SyncManager);
            _session.AppSettings.DefaultServerHost = "127.0.0.1:" + port;
            // Zero means no table count is known yet; the first successful sync stores 16, as
            // FirstSyncFromTheProgressDialogFillsAnEmptyDatabase checks.
            _session.AppSettings.ValidTablesCount = 0;
            // Each test starts with no local database, so its first sync is a full one.
            UseAgent("agent1");
            _session.DbHelper.Init();
        }

        public void Dispose()
        {
            // The connection is released first, so the database file can be deleted.
            _session.DbHelper.DbProvider.DisposeConnection();
            File.Delete(_session.DatabaseFilePath);
            _server.Dispose();
            using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                for (int i = 0; i < SettingNames.Length; i++)
                {
                    // With false as the second argument, DeleteValue does not throw when the value
                    // is already absent.
                    if (_savedSettings[i] == null) key.DeleteValue(SettingNames[i], false);
                    else key.SetValue(SettingNames[i], _savedSettings[i]);
                }
            }
            Directory.Delete(_dir, true);
        }

        private string ServerData
        {
            get { return Path.Combine(_dir, "office.db"); }
        }

        private void Set(string property, object value)
        {
            // Property names are matched exactly; a wrong name makes GetProperty return null and
            // the call throw.
            typeof(AppSession).GetProperty(property).SetValue(_session, value, null);
        }

        private void UseAgent(string userName)
        {
            _session.AppSettings.UserName = userName;
            // Removes any database at DatabaseFilePath, so the next sync starts without a file.
            File.Delete(_session.DatabaseFilePath);
        }

        /// <summary>Runs a sync from this (UI) thread's message loop; completion must come back on it.</summary>
        private void Synchronize()
        {
            // Gives the sync a context to post its completion to; the DoEvents loop below runs
            // those posts on this thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // completedOn stays -1 until the handler runs, and managed thread ids are positive, so
            // -1 means "not yet".
            int uiThread = Thread.CurrentThread.ManagedThreadId, completedOn = -1;
            EventHandler completed = delegate { completedOn = Thread.CurrentThread.ManagedThreadId; };
            _session.EventAggregator.OnSyncComplete += completed;
            _session.SyncManager.Synchronize(SyncConnType.RemoteAuto);
            // After 30 seconds without completion, the loop ends with completedOn still -1 and the
            // assertion below fails.
            var until = DateTime.Now.AddSeconds(30);
            while (completedOn < 0 && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            // Removed so that a later sync in the same test does not run this handler again.
            _session.EventAggregator.OnSyncComplete -= completed;
            Assert.Equal(uiThread, completedOn);
        }

        private void ServerExec(string sql)
        {
            using (var conn = new SqliteConnection("Data Source=" + ServerData))
            {
                conn.Open();
                new SqliteCommand(sql, conn).ExecuteNonQuery();
            }
        }

        private object LocalScalar(string sql)
        {
            using (var conn = new SqlCeConnection(_session.ConnectionString))
            {
                conn.Open();
                return new SqlCeCommand(sql, conn).ExecuteScalar();
            }
        }

        [Fact]
        public void FirstSyncFromTheProgressDialogFillsAnEmptyDatabase()
        {
            // SyncProgressForm needs the same kind of context that Synchronize sets up.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Assert.False(File.Exists(_session.DatabaseFilePath));

            // Open returns true on success; otherwise LastError becomes the failure message.
            bool ok = new SyncProgressForm().Open(_session, SyncConnType.RemoteAuto);

            Assert.True(ok, _session.SyncManager.LastError);
            Assert.True(_session.DbHelper.IsDatabaseValid);
            // Was 0 before; the sync stores the counted number of tables.
            Assert.Equal(16, _session.AppSettings.ValidTablesCount);
            // the agent's own settings, the firms, and the stock pulled by RDA
            Assert.Equal("Петренко Иван", _session.DbHelper.GetConfValue("USER", "NAME"));
            Assert.Contains("ООО \"Северный торг\"", _session.DbHelper.Firms.Cast<CustomerDto>().Select(c => c.Name));
            var rests = new BindingSource { DataSource = typeof(RestDto) };
            _session.DbHelper.FillRestByProd(rests, 1);
            // Product 1 has stock in two storages; ordered by StorageId, the amounts are 240 and
            // 60.
            Assert.Equal(new decimal?[] { 240m, 60m }, rests.Cast<RestDto>().OrderBy(r => r.StorageId).Select(r => r.RestCount));
        }

        [Fact]
        public void SecondSyncUploadsANewRequestAndDownloadsAChangedPrice()
        {
            Synchronize();
            // A new local request for customer 100, to be uploaded by the second sync.
            var doc = _session.DbHelper.NewDoc(DocType.Request);
            doc.CustomerId = 100;
            _session.DbHelper.SetDoc(doc);
            ServerExec("update prod_price set price_n = 41.5 where id = 1");

            Synchronize();

            Assert.Null(_session.SyncManager.LastError);
            // BinaryGUID=False makes the provider bind the Guid parameter as text rather than as
            // bytes.
            using (var conn = new SqliteConnection("Data Source=" + ServerData + ";BinaryGUID=False"))
            {
                conn.Open();
                // Joins number, customer, state and user into one string, such as
                // "num/100/1/agent1", so that a single assertion checks all four.
                var cmd = new SqliteCommand("select num || '/' || cust_id || '/' || state || '/' || sv_user from ord_hd where id = @id", conn);
                cmd.Parameters.AddWithValue("@id", doc.Id);
                Assert.Equal(doc.Number + "/100/1/agent1", cmd.ExecuteScalar());
            }
            // the server took the request (state 1, sent) and that came back with the new price
            Assert.Equal(DocState.SentToServer, _session.DbHelper.GetDoc(doc.Id).State);
            Assert.Equal(41.5m, LocalScalar("select price_n from prod_price where id = 1"));
        }

        [Fact]
        public void RdaPullTakesAChangedStockRow()
        {
            Synchronize();
            // Changes only stock row 2, which the test later finds as storage 10 of product 2.
            ServerExec("update prod_rest set rest = 7 where id = 2");

            Synchronize();

            Assert.Null(_session.SyncManager.LastError);
            var rests = new BindingSource { DataSource = typeof(RestDto) };
            _session.DbHelper.FillRestByProd(rests, 2);
            Assert.Equal(7m, rests.Cast<RestDto>().Single(r => r.StorageId == 10).RestCount);
            // Still 10 rows after the second pull, so the changed row replaced the old one instead
            // of being added.
            Assert.Equal(10, LocalScalar("select count(*) from prod_rest"));
        }

        [Fact]
        public void AnUnknownUserIsRefusedAndGetsNoData()
        {
            UseAgent("stranger");

            Synchronize();

            Assert.Contains("'stranger' не зарегистрирован", _session.SyncManager.LastError);
            // A refused user gets no database file and keeps a table count of 0.
            Assert.False(File.Exists(_session.DatabaseFilePath));
            Assert.False(_session.DbHelper.IsDatabaseValid);
            Assert.Equal(0, _session.AppSettings.ValidTablesCount);
        }

        [Fact]
        public void DeleteDbEmptiesTheLists()
        {
            Synchronize();
            Assert.NotEqual(0, _session.DbHelper.Firms.Count);

            // Clears the file and the lists at once, so Firms is empty without another sync.
            _session.SyncManager.DeleteDb();

            Assert.False(File.Exists(_session.DatabaseFilePath));
            Assert.False(_session.DbHelper.IsDatabaseValid);
            Assert.Equal(0, _session.DbHelper.Firms.Count);
        }

        [Fact]
        public void DialUpParametersHoldEachTextInItsWideField()
        {
            var dialParams = new RASManager.RASDIALPARAMS { entryName = "GPRS", password = "pass" };
            // The size field must hold the marshalled size of the struct before it is converted to
            // bytes.
            dialParams.size = Marshal.SizeOf(dialParams);

            var bytes = RASManager.RASDIALPARAMS.ToBytes(dialParams);

            var at = (int)Marshal.OffsetOf(typeof(RASManager.RASDIALPARAMS), "password");
            // "pass" is four UTF-16 characters, so 8 bytes are read from the field's offset.
            Assert.Equal("pass", Encoding.Unicode.GetString(bytes, at, 8));
        }
    }
}
