using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common.Classes;
using Common.GPS;
using Microsoft.Win32;
using NorviTor.Classes;
using NorviTor.Controls;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// The program as Program.Main joins it (commands, grid helper, AppSession.Init, the list
    /// window shown) on TestDatabase with a few more rows, and a way to answer its modal dialogs.
    /// </summary>
    internal sealed class DocumentSession : IDisposable
    {
        private const string SettingsKey = @"Software\NorviTor";
        private static readonly string[] SettingNames = { "UserName", "ValidTablesCount", "EphemerisUrl" };

        public const int DairyGroupId = 2;
        public static readonly Guid StorCheckId = new Guid("44444444-0000-0000-0000-000000000001");
        public static readonly Guid OldSaleId = new Guid("55555555-0000-0000-0000-000000000001");

        private readonly object[] _savedSettings;
        public readonly GlobalCommandsHandler Commands;
        public readonly DataGridHelper Grids;
        public readonly AppSession Session;
        public readonly string DbPath;

        /// <param name="seed">More rows, written before the program reads the database.</param>
        public DocumentSession(Action<DocumentSession> seed = null)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                _savedSettings = SettingNames.Select(n => key.GetValue(n)).ToArray();
                key.SetValue("UserName", "doctest");
                key.SetValue("ValidTablesCount", "16");
                // Nothing listens there: the start-up download of GPS data fails at once.
                key.SetValue("EphemerisUrl", "http://127.0.0.1:9/packedephemeris.ee");
            }

            Commands = new GlobalCommandsHandler();
            Grids = new DataGridHelper();
            Session = new AppSession(Commands, Grids);
            DbPath = TestDatabase.Create(Path.Combine(Path.Combine(Session.AppPath, "db"), "doctest_ppctrade.sdf"));
            Seed();
            if (seed != null)
                seed(this);

            Session.Init();
            Commands.AppSession = Session;
            Commands.FormsManager = Session.FormsManager;
            Grids.AppSession = Session;
            Commands.GetMainForm().Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Today's documents (the lists show today), bread priced for the customer, a dairy
        /// subgroup, a store check and a delivered sale for the histories.
        /// </summary>
        private void Seed()
        {
            // The handheld gives every document a delivery date; the request picker cannot show none.
            Execute("update ord_hd set dt_doc = @dt, dt_deliver = @dt", "@dt", DateTime.Now.AddMinutes(-30));
            Execute("update ord_det set price = 12.00 where prod_id = @p", "@p", TestDatabase.MilkId);
            Execute("insert into prod_price (id, prod_id, price_type, price_id, price_n, price_bn, spec) values (6, @p, 0, '1', 1.50, 1.60, 1)", "@p", TestDatabase.BreadId);
            Execute("insert into prod_gr (id, name, parent) values (@id, 'Молочные', 1)", "@id", DairyGroupId);
            Execute("update prod set group_id = @g where id = @p", "@g", DairyGroupId, "@p", TestDatabase.MilkId);
            Execute("insert into ord_hd (id, type_id, dep_id, dt_doc, num, cust_id, pay_type, tax_type, state, firm_id) values (@id, 3, null, @dt, '7', @c, 1, 1, 0, 1)",
                "@id", StorCheckId, "@dt", DateTime.Now.AddMinutes(-20), "@c", TestDatabase.CustomerId);
            Execute("insert into ord_det (id, ord_id, prod_id, cnt, un, qty, price) values (@id, @o, @p, 6, 1, 1, 0)",
                "@id", Guid.NewGuid(), "@o", StorCheckId, "@p", TestDatabase.MilkId);
            Execute("insert into ord_hd (id, type_id, dep_id, dt_doc, num, cust_id, pay_type, tax_type, state, firm_id) values (@id, 2, 2, @dt, '5', @c, 1, 1, 2, 1)",
                "@id", OldSaleId, "@dt", new DateTime(2024, 2, 1, 10, 0, 0), "@c", TestDatabase.CustomerId);
            Execute("insert into ord_det (id, ord_id, prod_id, cnt, un, qty, price) values (@id, @o, @p, 4, 1, 1, 11.00)",
                "@id", Guid.NewGuid(), "@o", OldSaleId, "@p", TestDatabase.MilkId);
            Execute("insert into ord_det (id, ord_id, prod_id, cnt, un, qty, price) values (@id, @o, @p, 1, 2, 10, 1.20)",
                "@id", Guid.NewGuid(), "@o", OldSaleId, "@p", TestDatabase.BreadId);
        }

        public int Execute(string sql, params object[] parameters)
        {
            return TestDatabase.Execute(DbPath, sql, parameters);
        }

        public object Scalar(string sql, params object[] parameters)
        {
            return TestDatabase.Scalar(DbPath, sql, parameters);
        }

        public T Controller<T>() where T : Common.Controllers.BaseController
        {
            return Session.ControllerManager.GetController<T>();
        }

        public void Dispose()
        {
            Session.GpsManager.GPSState = GPSState.Closed;
            Session.SmsCmdController.Dispose();
            // The stock query the rest list schedules ahead would run into a later test.
            var rest = Controller<Common.Controllers.RestController>();
            if (rest != null)
                Field<Timer>(rest, "_timer").Stop();
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
            Session.DbHelper.DbProvider.DisposeConnection();
            File.Delete(DbPath);
            using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                for (int i = 0; i < SettingNames.Length; i++)
                {
                    if (_savedSettings[i] == null) key.DeleteValue(SettingNames[i], false);
                    else key.SetValue(SettingNames[i], _savedSettings[i]);
                }
            }
        }

        /// <summary>
        /// Runs start, which shows modal dialogs, and hands each dialog that opens to the next step.
        /// A step may open a nested dialog; that one gets the following step. A dialog left over
        /// fails the test.
        /// </summary>
        public static void Dialogs(Action start, params Action<Form>[] steps)
        {
            var pending = new Queue<Action<Form>>(steps);
            var answered = new HashSet<Form>();
            Form shown = null;
            Exception error = null;
            var until = DateTime.Now.AddSeconds(30);
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    if (DateTime.Now > until)
                    {
                        // A dialog that waits for something no step gives: close them all.
                        var open = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList();
                        error = error ?? new TimeoutException("Dialogs still open: " + string.Join(", ", open.Select(f => f.GetType().Name + " " + MessageText(f))) + "; steps left " + pending.Count);
                        open.ForEach(f => f.DialogResult = DialogResult.Cancel);
                        return;
                    }
                    // One step per showing of a dialog (Mono keeps the last DialogResult while a
                    // reused dialog is shown again, so it cannot tell).
                    answered.RemoveWhere(f => !f.Visible);
                    var top = Application.OpenForms.Cast<Form>()
                        .LastOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
                    // A dialog is answered on the tick after it is first seen, once it has loaded.
                    if (top != shown)
                    {
                        shown = top;
                        return;
                    }
                    if (top == null)
                        return;
                    if (error != null || pending.Count == 0)
                    {
                        error = error ?? new InvalidOperationException("Unexpected dialog " + top.GetType().Name + ": " + MessageText(top));
                        top.DialogResult = DialogResult.Cancel;
                        return;
                    }
                    answered.Add(top);
                    shown = null;
                    var step = pending.Dequeue();
                    // Posted rather than run in the tick: the timer does not tick again while its
                    // handler runs, and a step may open a dialog that needs the next step.
                    top.BeginInvoke((MethodInvoker)delegate
                    {
                        try
                        {
                            step(top);
                        }
                        catch (Exception ex)
                        {
                            error = error ?? ex;
                            if (top.Visible)
                                top.DialogResult = DialogResult.Cancel;
                        }
                    });
                };
                timer.Start();
                start();
            }
            if (error != null)
                throw new Exception(error.Message, error);
            Assert.Empty(pending);
        }

        /// <summary>The text of a message box (or the caption of any other form).</summary>
        public static string MessageText(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return field != null ? (string)field.GetValue(form) : form.Text;
        }

        /// <summary>A step that answers a message box, after checking its text.</summary>
        public static Action<Form> Answer(string expectedText, DialogResult answer)
        {
            return form =>
            {
                Assert.Contains(expectedText, MessageText(form));
                form.DialogResult = answer;
            };
        }

        public static T Field<T>(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>A step that picks the customer in the customer search.</summary>
        public static Action<Form> ChooseCustomer(int customerId)
        {
            return form =>
            {
                var customers = Field<Common.Controllers.SearchCustomerController>(form, "_controller").ListSource.Cast<Common.DB.CustomerDto>().ToList();
                Field<DataGrid>(form, "_grList").CurrentRowIndex = customers.FindIndex(c => c.Id == customerId);
                Menu(form, "ОК");
            };
        }

        /// <summary>Chooses a soft key of the form's menu by its caption.</summary>
        public static void Menu(Form form, string caption)
        {
            form.Menu.MenuItems.Cast<MenuItem>().Single(i => i.Text == caption).PerformClick();
        }

        /// <summary>Types text into a box as the on-screen keypad does.</summary>
        public static void Type(Control box, string text)
        {
            foreach (char c in text)
            {
                WndApiHelper.SendMessage(box.Handle, WndMessages.WM_CHAR, new IntPtr(c), IntPtr.Zero);
            }
        }
    }
}
