/*
 * Runs the GPS features through the whole device program. DeviceProgram saves the user's registry
 * settings, starts OfficeServer.Server on a free loopback port and points the settings at it. It
 * then builds the command handler and session on a test database or on an empty one, and Dispose
 * undoes all of this in reverse. Tests feed fixes to the receiver through HandPosition and read
 * back svc_gps rows with GpsRows. Drive answers the modal forms that commands open, and Click and
 * SoftKey reach the forms' non-public controls by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Common.Classes;
using Common.DB;
using Common.GPS;
using Microsoft.Win32;
using Microsoft.WindowsMobile.Samples.Location;
using Microsoft.WindowsMobile.Status;
using NorviTor.Classes;
using NorviTor.Controls;
using NorviTor.Forms;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// The program joined as Program.Main joins it (GlobalCommandsHandler, DataGridHelper,
    /// AppSession.Init), with the office server stand-in on a free loopback port for the sync and
    /// the GPS assistance file. Without a user it runs on the test database; with one it starts with
    /// no database, to be filled by a sync.
    /// </summary>
    public sealed class DeviceProgram : IDisposable
    {
        /// <summary>
        /// The key whose SettingNames values the constructor saves and Dispose restores; other
        /// values under it are not restored.
        /// </summary>
        private const string SettingsKey = @"Software\NorviTor";
        private static readonly string[] SettingNames = { "UserName", "DefaultServerHost", "ValidTablesCount", "EphemerisUrl" };

        /// <summary>
        /// One entry per SettingNames index, null where the value was absent, so that Dispose
        /// deletes that value instead of writing it back.
        /// </summary>
        private readonly object[] _savedSettings;
        private readonly string _dir;
        private readonly OfficeServer.Server _server;
        /// <summary>
        /// Time of the last handed fix; MinValue makes the first HandPosition's wait negative, so
        /// that call does not sleep.
        /// </summary>
        private DateTime _lastPosition = DateTime.MinValue;

        public DeviceProgram(string user = null)
        {
            // A new GUID-named temp folder holds the server's office.db, so no two runs share
            // data; Dispose deletes it with everything in it.
            _dir = Path.Combine(Path.GetTempPath(), "norvitor-device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                _savedSettings = SettingNames.Select(n => key.GetValue(n)).ToArray();

            // Binding to port 0 lets the system choose a free loopback port, which is read back
            // and released so that OfficeServer.Server can listen on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServerData = Path.Combine(_dir, "office.db");
            _server = new OfficeServer.Server(port, ServerData);

            var settings = new AppSettings();
            settings.UserName = user ?? "gpstest";
            // The sync host and the assistance-file URL both name that port, so the program's sync
            // and ephemeris download reach this server.
            settings.DefaultServerHost = "127.0.0.1:" + port;
            settings.EphemerisUrl = string.Format("http://127.0.0.1:{0}/eeservice/packedephemeris.ee", port);
            settings.ValidTablesCount = 0;

            // as Application.Run would, so the sync completes on this thread
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // The handler and the grid helper are created before the session that takes them. They
            // get their AppSession only after Init, so Init runs without those back-references.
            Commands = new GlobalCommandsHandler();
            var dataGridHelper = new DataGridHelper();
            Session = new AppSession(Commands, dataGridHelper);
            // the database path is named after the user in the settings, which Init reads again
            typeof(AppSession).GetProperty("AppSettings").SetValue(Session, settings, null);
            // Read after the settings are replaced, so the path carries this run's user. Deleting
            // the file leaves a run with a user without a database until a sync, while a run
            // without a user gets a fresh test database.
            DatabasePath = Session.DatabaseFilePath;
            File.Delete(DatabasePath);
            if (user == null)
                TestDatabase.Create(DatabasePath);
            Session.Init();
            Commands.AppSession = Session;
            Commands.FormsManager = Session.FormsManager;
            dataGridHelper.AppSession = Session;
            Commands.SplashForm.Close();
        }

        public string ServerData { get; private set; }
        public GlobalCommandsHandler Commands { get; private set; }
        public AppSession Session { get; private set; }
        public string DatabasePath { get; private set; }

        public string EphemerisPath
        {
            get { return Path.Combine(Session.AppPath, "Ephemeris.ee"); }
        }

        public void Dispose()
        {
            // Closed ends the GPS thread within its 3 s beat (Close would wait for it).
            var gps = Session.GpsManager;
            gps.GPSState = GPSState.Closed;
            ((GpsService)typeof(GpsManager).GetProperty("GpsService", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gps, null)).Stop();
            Session.SmsCmdController.Dispose();
            // ToList copies the open forms first, so disposing them does not alter the collection
            // being walked.
            foreach (var form in Session.FormsManager.Forms.ToList())
                form.Dispose();
            // The connection is released before File.Delete removes its database file.
            Session.DbHelper.DbProvider.DisposeConnection();
            File.Delete(DatabasePath);
            // The server is disposed before its folder is deleted, because office.db lives in
            // _dir.
            _server.Dispose();
            using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                for (int i = 0; i < SettingNames.Length; i++)
                {
                    // With false, DeleteValue raises nothing when the value is already missing.
                    if (_savedSettings[i] == null) key.DeleteValue(SettingNames[i], false);
                    else key.SetValue(SettingNames[i], _savedSettings[i]);
                }
            }
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Hands a fix to the receiver. GpsService passes at most one change a second, so this
        /// waits out the second after the last one; the receiver opens on the GPS thread.
        /// </summary>
        public void HandPosition(double latitude, double longitude, int satellites, float altitude = 100f, float speed = 2f)
        {
            // Example: a last fix at 10:00:00.000 and this call at 10:00:00.400 give a 700 ms
            // sleep; a call at 10:00:02 gives a negative wait and no sleep.
            var wait = _lastPosition.AddMilliseconds(1100) - DateTime.Now;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
            _lastPosition = DateTime.Now;
            Gps.SimulatePosition(new GpsPosition
            {
                Latitude = latitude,
                Longitude = longitude,
                SatelliteCount = satellites,
                SeaLevelAltitude = altitude,
                Speed = speed
            });
        }

        /// <summary>
        /// Opens its own connection, apart from the program's, and returns raw values in dt_point
        /// order. Tests index them as 0 id, 1 type, 2 type_id, 3 latitude, 4 longitude, 5
        /// satellites, 6 altitude, 7 speed, 8 dt_point.
        /// </summary>
        public List<object[]> GpsRows()
        {
            var rows = new List<object[]>();
            using (var connection = new System.Data.SqlServerCe.SqlCeConnection(TestDatabase.ConnectionString(DatabasePath)))
            {
                connection.Open();
                var reader = new System.Data.SqlServerCe.SqlCeCommand(
                    "select id, type, type_id, latitude, longitude, satellites, altitude, speed, dt_point from svc_gps order by dt_point", connection).ExecuteReader();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Runs action, which shows modal forms, while a timer hands the top modal form to step
        /// every 50 ms. Message boxes are answered with answer and their texts returned. After 30 s
        /// every modal form is closed and the test fails.
        /// </summary>
        public static List<string> Drive(Action action, Action<Form> step, DialogResult answer = DialogResult.OK)
        {
            var texts = new List<string>();
            var until = DateTime.Now.AddSeconds(30);
            var timedOut = false;
            // The Forms timer ticks on this thread inside the message loops of the modal forms
            // that action opens, so step runs while action is still blocked; the timer is disposed
            // once action returns.
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // The last visible modal form in OpenForms, which lists forms in opening
                    // order, is taken as the topmost dialog.
                    var modal = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList();
                    if (DateTime.Now > until)
                    {
                        // Closing every modal form unwinds action, so the assertion below reports
                        // the failure and the test does not hang.
                        timedOut = true;
                        modal.ForEach(f => f.Close());
                        return;
                    }
                    var top = modal.LastOrDefault();
                    if (top == null) return;
                    // A form with a non-public msgbox_text field is treated as a message box: its
                    // text is kept, and setting DialogResult closes it with answer.
                    var text = top.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null)
                    {
                        texts.Add((string)text.GetValue(top));
                        top.DialogResult = answer;
                    }
                    else
                    {
                        // step is called on every tick while this form stays on top, so callers
                        // guard with flags to act only once.
                        step(top);
                    }
                };
                timer.Start();
                action();
            }
            Assert.False(timedOut, "a form stayed open: " + string.Join(" | ", texts));
            return texts;
        }

        /// <summary>A click on a form's control or soft key, made after the timer's tick returns.</summary>
        public static void Click(Form form, string field)
        {
            // The field is read at once and the click is queued; a value that is not a Button is
            // cast to MenuItem.
            var value = form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            form.BeginInvoke((MethodInvoker)delegate
            {
                if (value is Button) ((Button)value).PerformClick();
                else ((MenuItem)value).PerformClick();
            });
        }

        public static MenuItem SoftKey(Form form, string name)
        {
            // Soft keys hang off the form's non-public _menuItems object; its public property of
            // the given name holds the MenuItem.
            var menu = form.GetType().GetField("_menuItems", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            return (MenuItem)menu.GetType().GetProperty(name).GetValue(menu, null);
        }
    }

    /// <summary>
    /// GPS stamps in svc_gps, the customer's point from GpsForm and the assistance-data download.
    /// </summary>
    public class GpsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new GpsTests for each test, so every test gets its own program, database
        /// and server.
        /// </summary>
        private readonly DeviceProgram _program = new DeviceProgram();

        public void Dispose()
        {
            _program.Dispose();
        }

        [Fact]
        public void SavingAnEditedRequestStampsItsCodeCustomerAndPosition()
        {
            TestDatabase.Execute(_program.DatabasePath, "update ord_hd set dt_deliver = @dt where id = @id",
                "@dt", TestDatabase.RequestDate.AddDays(1), "@id", TestDatabase.RequestId);
            var doc = _program.Session.DbHelper.GetDoc(TestDatabase.RequestId);
            var handed = false;
            var texts = DeviceProgram.Drive(() => _program.Commands.ShowEditRequestForm(doc), form =>
            {
                // Only the first tick with the edit form acts. HandPosition may sleep up to 1.1 s
                // inside that tick, and OK is clicked after the tick returns.
                if (!(form is EditRequestForm) || handed) return;
                handed = true;
                _program.HandPosition(50.4501, 30.5234, 7);
                form.BeginInvoke((MethodInvoker)DeviceProgram.SoftKey(form, "OK").PerformClick);
            });

            // No message box may appear. The save leaves a single row of type 11 whose type_id is
            // the customer and whose coordinates and satellites are the handed fix.
            Assert.Empty(texts);
            var row = Assert.Single(_program.GpsRows());
            Assert.Equal((short)11, row[1]);
            Assert.Equal(TestDatabase.CustomerId, row[2]);
            Assert.Equal(50.4501, (double)row[3], 6);
            Assert.Equal(30.5234, (double)row[4], 6);
            Assert.Equal(7.0, row[5]);
            Assert.Equal(GPSState.Execution, _program.Session.GpsManager.GPSState);
        }

        [Fact]
        public void TheFixWithMostSatellitesIsWritten()
        {
            _program.HandPosition(50.1, 30.1, 6);
            _program.HandPosition(50.2, 30.2, 9);
            _program.HandPosition(50.3, 30.3, 5);

            // Of the fixes with 6, 9 and 5 satellites, the second has the most, so its latitude
            // 50.2 and its count 9 are expected.
            Assert.True(_program.Session.GpsManager.WriteInfoRightNow(GpsInfoType.PaymentDeleted, TestDatabase.CustomerId));

            var row = Assert.Single(_program.GpsRows());
            Assert.NotEqual(Guid.Empty, row[0]);
            Assert.Equal(50.2, (double)row[3], 6);
            Assert.Equal(9.0, row[5]);
        }

        [Fact]
        public void FixesAllUnderFiveSatellitesAreAveraged()
        {
            // Both fixes have fewer than five satellites, so their mean is stored: latitude
            // (50+52)/2 = 51, longitude 31, altitude (100+200)/2 = 150 and speed (2+4)/2 = 3.
            _program.HandPosition(50.0, 30.0, 4, 100f, 2f);
            _program.HandPosition(52.0, 32.0, 3, 200f, 4f);

            _program.Session.GpsManager.WriteInfoRightNow(10, -1);

            var row = Assert.Single(_program.GpsRows());
            Assert.Equal(51.0, (double)row[3], 6);
            Assert.Equal(31.0, (double)row[4], 6);
            Assert.Equal(150.0, row[6]);
            Assert.Equal(3.0, row[7]);
        }

        [Fact]
        public void WithoutAFixEachStampIsARowOfItsOwnForToday()
        {
            var gps = _program.Session.GpsManager;

            // With no fix, both calls return false, yet each still writes a row.
            Assert.False(gps.WriteInfoRightNow(10, -1));
            Assert.False(gps.WriteInfoRightNow(30, -1));

            var rows = _program.GpsRows();
            // The types are sorted before the comparison, because the two stamps may share a
            // dt_point.
            Assert.Equal(new object[] { (short)10, (short)30 }, rows.Select(r => r[1]).OrderBy(t => t));
            Assert.All(rows, r => Assert.NotEqual(Guid.Empty, r[0]));
            Assert.All(rows, r => Assert.Equal(DateTime.Today, ((DateTime)r[8]).Date));
        }

        [Fact]
        public void APowerChangeOutsideTheTimetableWritesTheBufferedFix()
        {
            _program.HandPosition(50.5, 30.5, 8);
            // the timetable: from 06:00 to 20:00, two minutes on and five off
            var minute = (int)DateTime.Now.TimeOfDay.TotalMinutes;
            // Example: at 07:03 the minute is 423 and (423 - 360) % 7 = 0, which is inside; at
            // 07:05, 65 % 7 = 2, which is outside. Before 06:00 and from 20:00 on is always
            // outside.
            var inTimetable = minute >= 360 && minute < 1200 && (minute - 360) % 7 < 2;

            // the power-source watcher of this program's GPS manager; those of closed programs stay still
            var power = (SystemState)typeof(GpsManager).GetProperty("SystemState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_program.Session.GpsManager, null);
            power.SimulateChange(1);

            // Inside the timetable the change writes nothing and GPS stays in Execution. Outside
            // it, the buffered fix is written as one Internal row and GPS goes to TimeOut.
            if (inTimetable)
            {
                Assert.Empty(_program.GpsRows());
                Assert.Equal(GPSState.Execution, _program.Session.GpsManager.GPSState);
            }
            else
            {
                var row = Assert.Single(_program.GpsRows());
                Assert.Equal((short)LogMessageType.Internal, row[1]);
                Assert.Equal(50.5, (double)row[3], 6);
                Assert.Equal(GPSState.TimeOut, _program.Session.GpsManager.GPSState);
            }
        }

        [Fact]
        public void TheCustomersPointIsRecordedFromGpsForm()
        {
            GpsForm gpsForm = null;
            string shownPosition = null;
            GPSState stateWhileOpen = GPSState.Closed;
            var texts = DeviceProgram.Drive(() => _program.Commands.ShowCustomerInfo(TestDatabase.CustomerId), form =>
            {
                if (form is CustomerInfoForm)
                {
                    // The first tick on the customer form clicks its GPS button. Once GpsForm has
                    // been seen, the customer form is closed so that action returns.
                    if (gpsForm == null) DeviceProgram.Click(form, "_btnGPS");
                    else form.Close();
                }
                else if (form is GpsForm && gpsForm == null)
                {
                    gpsForm = (GpsForm)form;
                    // The state is taken while GpsForm is open, before the fix is handed; the
                    // label is read after HandPosition returns.
                    stateWhileOpen = _program.Session.GpsManager.GPSState;
                    _program.HandPosition(48.123456, 37.654321, 6);
                    shownPosition = Label(form, "_lbPosition");
                    form.BeginInvoke((MethodInvoker)DeviceProgram.SoftKey(form, "OK").PerformClick);
                }
            });

            Assert.Empty(texts);
            Assert.Equal(GPSState.StartedByUser, stateWhileOpen);
            // The label shows both coordinates with six decimals, joined by " / ". OK then writes
            // one row of type 60 for the customer.
            Assert.Equal(string.Format("{0:0.000000} / {1:0.000000}", 48.123456, 37.654321), shownPosition);
            var row = Assert.Single(_program.GpsRows());
            Assert.Equal((short)60, row[1]);
            Assert.Equal(TestDatabase.CustomerId, row[2]);
            Assert.Equal(48.123456, (double)row[3], 6);
            Assert.Equal(GPSState.Execution, _program.Session.GpsManager.GPSState);
        }

        [Fact]
        public void GpsFormWithoutAFixRecordsNothing()
        {
            var customer = _program.Session.DbHelper.GetCustomer(TestDatabase.CustomerId);
            // The form is taken from FormsManager and given the session by Init, then opened
            // directly for the customer without the customer screen.
            var form = _program.Session.FormsManager.GetForm<GpsForm>();
            form.Init(_program.Session);
            var okPressed = false;
            var texts = DeviceProgram.Drive(() => form.Open(customer), f =>
            {
                // The first tick clicks OK. Drive answers the message box that OK raises, and the
                // next tick that finds the form on top closes it.
                if (okPressed) { f.Close(); return; }
                okPressed = true;
                f.BeginInvoke((MethodInvoker)DeviceProgram.SoftKey(f, "OK").PerformClick);
            });

            Assert.Equal(new[] { "Координаты ещё не определены." }, texts);
            Assert.Empty(_program.GpsRows());
        }

        [Fact]
        public void AssistanceDataComesFromTheAddressInTheSettings()
        {
            // With the file gone, CheckTheEphemeris has to download it from EphemerisUrl.
            File.Delete(_program.EphemerisPath);

            int kb = _program.Session.GpsManager.CheckTheEphemeris();

            var served = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "packedephemeris.ee"));
            Assert.Equal(served, File.ReadAllBytes(_program.EphemerisPath));
            // The result counts whole kilobytes: 5000 bytes would give 5000 / 1024 = 4.
            Assert.Equal(served.Length / 1024, kb);
            // a file less than a day old is kept
            Assert.Equal(0, _program.Session.GpsManager.CheckTheEphemeris());
        }

        private static string Label(Form form, string field)
        {
            // Reads a non-public Label field of the form and returns its current Text.
            return ((Label)form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Text;
        }
    }
}
