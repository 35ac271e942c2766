/*
 * Starts the program for real, then checks its views, filters, menus, settings and scrolling by
 * driving the controls. UiSession starts the program the way Program.Main does, closes it the same
 * way, and restores the registry key afterwards. Restart opens a second session on the settings
 * and files the first one left. Ui holds helpers that reach private fields by reflection, raise
 * the protected On* methods as input, and press soft keys. Ui.WhenShown must be armed before the
 * call that opens a modal dialog, because its timer then acts from inside that dialog's loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common.Classes;
using Microsoft.Win32;
using NorviTor.Classes;
using NorviTor.Controls;
using NorviTor.Forms;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// The program as Program.Main joins it (splash, AppSession.Init, the main list form), for a
    /// user of its own whose database is the test database or none. The registry values the
    /// program keeps are put back afterwards.
    /// </summary>
    internal sealed class UiSession : IDisposable
    {
        public const string User = "UiTests";
        public readonly GlobalCommandsHandler Commands;
        public readonly DataGridHelper Grids;
        public readonly AppSession Session;
        public readonly ListForm Main;
        /// <summary>
        /// This is the registry snapshot taken before the first start. A restart carries it over,
        /// so Dispose restores the values that were there before any session started.
        /// </summary>
        private readonly Dictionary<string, object> _savedSettings;
        /// <summary>
        /// Close sets this flag so it runs only once, after a restart and again on Dispose.
        /// </summary>
        private bool _closed;

        public UiSession(bool withDatabase, Dictionary<string, object> savedSettings = null)
        {
            // Only a first start takes the snapshot. A restart reuses the one it was given.
            _savedSettings = savedSettings ?? SaveSettings();
            var settings = new AppSettings();
            // Only a first start sets the user and settings and replaces the database file. A
            // restart keeps what the first session left.
            if (savedSettings == null)
            {
                settings.UserName = User;
                settings.ValidTablesCount = 0;
                settings.EphemerisUrl = "http://127.0.0.1:9/eeservice/packedephemeris.ee"; // this machine, never the outside address
                var path = Path.Combine(Path.GetDirectoryName(typeof(AppSession).Assembly.Location), "db", User + "_ppctrade.sdf");
                // The per-user database is deleted first, so a test without a database really has
                // none, and a test with one gets a fresh copy.
                File.Delete(path);
                if (withDatabase)
                    TestDatabase.Create(path);
            }

            Commands = new GlobalCommandsHandler();
            Grids = new DataGridHelper();
            Session = new AppSession(Commands, Grids);
            // Init runs before the commands and grids are given the session and before the main
            // form is fetched.
            Session.Init();
            Commands.AppSession = Session;
            Commands.FormsManager = Session.FormsManager;
            Grids.AppSession = Session;
            Main = (ListForm)Commands.GetMainForm();
            Main.Show();
            // DoEvents lets the shown main form handle its pending messages before the test starts
            // using it.
            Application.DoEvents();
        }

        /// <summary>A second start of the program with the settings and files the first one left.</summary>
        public UiSession Restart()
        {
            Close();
            return new UiSession(false, _savedSettings);
        }

        public BaseUserControl ActiveView
        {
            get { return Ui.Field<BaseUserControl>(Main, "_activeControl"); }
        }

        /// <summary>What Program.Main does after its loop (grid settings) and AppSession's exit.</summary>
        public void Close()
        {
            if (_closed)
                return;
            _closed = true;
            // Grid settings are saved first, because the column setup test expects a restarted
            // session to read them back.
            Grids.SaveGridSettings();
            // The stock query the rest list schedules 150 ms ahead would otherwise run in a later
            // test, into this session's disposed grids.
            var rest = Session.ControllerManager.GetController<Common.Controllers.RestController>();
            if (rest != null)
                Ui.Field<Timer>(rest, "_timer").Stop();
            // Exit from the main menu has already closed the services and the forms.
            if (Main.IsDisposed)
                return;
            Session.GpsManager.Close();
            Session.SmsCmdController.Dispose();
            foreach (var form in Session.FormsManager.Forms.ToList())
                form.Dispose();
        }

        public void Dispose()
        {
            Close();
            RestoreSettings(_savedSettings);
        }

        private static Dictionary<string, object> SaveSettings()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\NorviTor"))
                return key.GetValueNames().ToDictionary(n => n, n => key.GetValue(n));
        }

        private static void RestoreSettings(Dictionary<string, object> values)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\NorviTor"))
            {
                // Every current value is deleted before the snapshot is written back, so values a
                // test added do not remain.
                foreach (var name in key.GetValueNames())
                    key.DeleteValue(name);
                foreach (var value in values)
                    key.SetValue(value.Key, value.Value);
            }
        }
    }

    /// <summary>Drives forms as the user does: taps, soft keys and modal dialogs.</summary>
    internal static class Ui
    {
        /// <summary>
        /// Runs act on the form of type T once it is shown; a dialog is shown modally, so act
        /// runs from a timer inside the dialog's message loop.
        /// </summary>
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            // Matching gives up after ten seconds. If no form of type T is visible by then, act
            // never runs and the dialog call returns on its own.
            var deadline = DateTime.Now.AddSeconds(10);
            timer.Tick += delegate
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null && DateTime.Now < deadline)
                    return;
                // The polling timer is disposed on the first match, so act runs at most once per
                // arming.
                timer.Dispose();
                if (form == null)
                    return;
                // A dialog the test failed to close is closed later, so the test fails, not hangs.
                var watchdog = new Timer { Interval = 10000 };
                watchdog.Tick += delegate { watchdog.Dispose(); if (!form.IsDisposed && form.Visible) form.Close(); };
                watchdog.Start();
                act(form);
            };
            timer.Start();
        }

        public static Button Button(Control root, string text)
        {
            // This searches depth first, checking each child and then its descendants, and returns
            // the first Button with the exact text, or null if there is none.
            return root.Controls.Cast<Control>().Select(c => c as Button != null && c.Text == text ? (Button)c : Button(c, text))
                .FirstOrDefault(b => b != null);
        }

        public static void Page(UiSession ui, string caption)
        {
            Page(ui.Main, caption);
        }

        /// <summary>Pages the main list form to the view with the caption and returns that view.</summary>
        public static BaseUserControl Page(Form main, string caption)
        {
            // Nine steps at most, because there are nine views. The view that is active at the end
            // is returned even if no caption matched.
            for (int i = 0; i < 9 && Field<BaseUserControl>(main, "_activeControl").Caption != caption; i++)
                Field<BaseUserControl>(main, "_activeControl")._btnNext.PerformClick();
            return Field<BaseUserControl>(main, "_activeControl");
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            // Single throws unless exactly one control with that name exists anywhere under root.
            return (T)root.Controls.Find(name, true).Single();
        }

        public static T Field<T>(object target, string name)
        {
            // GetField does not return private fields declared on base types, so each base type is
            // searched in turn.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static void Raise(Control control, string method, EventArgs e)
        {
            // Calling the protected On* method fires the control's handlers as real input would,
            // without a window message.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        /// <summary>A tap with the stylus: the left button goes down and up at (x, y).</summary>
        public static void Tap(Control control, int x = 5, int y = 5)
        {
            Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            Raise(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        public static void Press(Form form, string softKey)
        {
            // Single makes the press fail if the soft key is missing or appears twice.
            form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == softKey).PerformClick();
        }

        /// <summary>Types text with the keys of the on-screen keyboard, in its Latin layout.</summary>
        public static void TypeOnKeyboard(VirtualKeyboardFull keyboard, string text)
        {
            // Switching the layout first means the letters below are found on the active key list.
            keyboard.Keyboard.ChangeKeyboardType(false, true);
            var keys = Field<System.Collections.IList>(keyboard.Keyboard, "_activeList").Cast<object>().ToList();
            foreach (var ch in text)
            {
                // Keys are matched on their Letter ignoring case, and First throws for a character
                // the layout lacks.
                var key = keys.First(k => string.Equals((string)k.GetType().GetProperty("Letter").GetValue(k, null), ch.ToString(), StringComparison.OrdinalIgnoreCase));
                var rect = (System.Drawing.Rectangle)key.GetType().GetProperty("Rect").GetValue(key, null);
                // The tap lands in the middle of the key. For example, a key with X 10 and width
                // 20 is tapped at x 20.
                Tap(keyboard, rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            }
        }

        public static int Rows(DataGrid grid)
        {
            // The count comes from the currency manager, so it is the number of rows the grid
            // binds, after any filter.
            return ((CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember]).Count;
        }

        public static string[] Columns(DataGrid grid)
        {
            // The mapping names are taken from the first table style in display order, so hidden
            // columns are absent and moves show up.
            return grid.TableStyles[0].GridColumnStyles.Cast<DataGridColumnStyle>().Select(c => c.MappingName).ToArray();
        }

        public static string Total(BaseUserControl view)
        {
            return Field<Label>(view, "_lbInfo").Text;
        }

        /// <summary>Waits, handling messages, until done is true (a debounce timer has run).</summary>
        public static void WaitFor(Func<bool> done)
        {
            var deadline = DateTime.Now.AddSeconds(5);
            // Messages are pumped so that timers fire. On timeout it returns quietly, and the
            // caller's own assert reports the failure.
            while (!done() && DateTime.Now < deadline)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }

    public class ShellUiTests
    {
        /// <summary>
        /// These are the view captions in the order the next button pages through them, starting
        /// with the view the main form opens on.
        /// </summary>
        private static readonly string[] ViewOrder =
            { "Маршрут", "Заказы", "Продажи", "Оплаты", "Дебеторка", "Купюрник", "Cтор-чек", "Возврат", "Остатки" };

        [Fact]
        public void WithoutADatabaseTheProgramStartsWithEmptyLists()
        {
            using (var ui = new UiSession(withDatabase: false))
            {
                // The splash form has been disposed once startup has finished.
                Assert.True(ui.Commands.SplashForm.IsDisposed);
                Assert.Equal("Маршрут", Ui.Field<Label>(ui.Main, "_lbCaption").Text);
                var views = ui.Main.Controls.OfType<BaseUserControl>().ToList();
                Assert.Equal(9, views.Count);
                // Without a database, all nine views exist and each binds no rows.
                Assert.All(views, v => Assert.Equal(0, Ui.Rows(v.List)));
                Assert.Equal("Итого: 0.00", Ui.Total(ui.ActiveView));
            }
        }

        [Fact]
        public void TheNineViewsShowTheirRowsWithTotals()
        {
            using (var ui = new UiSession(withDatabase: true))
            {
                var seen = new List<string>();
                foreach (var caption in ViewOrder)
                {
                    var view = ui.ActiveView;
                    // The stock total follows the current product after a short pause.
                    if (caption == "Остатки")
                        Ui.WaitFor(() => Ui.Total(view).Length > 0);
                    // Each entry is the caption, the row count and the footer text. An empty
                    // footer leaves a trailing space, as with the debt view.
                    seen.Add(string.Format("{0} {1} {2}", view.Caption, Ui.Rows(view.List), Ui.Total(view)));
                    view._btnNext.PerformClick();
                }

                // Today's route day may hold Иванов alone (Monday) or nobody, and then the whole
                // route is shown.
                Assert.Contains(seen[0], new[] { "Маршрут 1 Итого: 379.75", "Маршрут 2 Итого: 630.25" });
                Assert.Equal(new[]
                {
                    "Заказы 1 Итого: 62.50", "Продажи 0 Итого: 0.00", "Оплаты 1 Итого: 120.25", "Дебеторка 2 ",
                    "Купюрник 1 Итого: 350.00", "Cтор-чек 0 ", "Возврат 0 ", "Остатки 2 Всего остаток: 50.000"
                }, seen.Skip(1));
            }
        }

        [Fact]
        public void ArrowKeysAndTheFooterButtonsPageThroughTheViews()
        {
            using (var ui = new UiSession(withDatabase: false))
            {
                var captions = new List<string>();
                foreach (var step in ViewOrder)
                {
                    // A key pressed while the list has the focus: the grid would take the arrows.
                    WndApiHelper.SendMessage(ui.ActiveView.List.Handle, WndMessages.WM_KEYDOWN, new IntPtr((int)Keys.Right), IntPtr.Zero);
                    captions.Add(ui.Main.Text);
                }
                // Nine Right presses move through all nine views and end back on the first, so the
                // captions are the list shifted by one.
                Assert.Equal(ViewOrder.Skip(1).Concat(ViewOrder.Take(1)), captions);

                // Left from the first view wraps to the last.
                WndApiHelper.SendMessage(ui.ActiveView.List.Handle, WndMessages.WM_KEYDOWN, new IntPtr((int)Keys.Left), IntPtr.Zero);
                Assert.Equal("Остатки", ui.Main.Text);
                // Two Next presses go from the last view round through Маршрут to Заказы, and Prev
                // goes back to Маршрут.
                ui.ActiveView._btnNext.PerformClick();
                ui.ActiveView._btnNext.PerformClick();
                Assert.Equal("Заказы", ui.Main.Text);
                ui.ActiveView._btnPrev.PerformClick();
                Assert.Equal("Маршрут", Ui.Field<Label>(ui.Main, "_lbCaption").Text);
            }
        }
        [Fact]
        public void TheDateAndCustomerFiltersNarrowTheList()
        {
            using (var ui = new UiSession(withDatabase: true))
            {
                Ui.Page(ui, "Дебеторка");
                var debts = ui.ActiveView;
                Assert.Equal(2, Ui.Rows(debts.List));

                // A tap on the date box opens the dates; a double-click picks one.
                Ui.WhenShown<FilterForm>(f =>
                {
                    var dates = Ui.Find<ListBox>(f, "_edDates");
                    // The date is picked by its value, so the test does not depend on where it
                    // sits in the list.
                    dates.SelectedIndex = dates.Items.Cast<Common.DB.DatesDto>().ToList().FindIndex(d => d.Date == new DateTime(2024, 3, 2));
                    Ui.Raise(dates, "OnDoubleClick", EventArgs.Empty);
                });
                Ui.Tap(debts.DateFilter);
                Assert.Equal(1, Ui.Rows(debts.List));
                // Clearing the dates brings back both debt rows.
                debts._btnClearDates.PerformClick();
                Assert.Equal(2, Ui.Rows(debts.List));

                // The customer is typed in Latin letters on the on-screen keyboard. The reused
                // filter opens on its customer panel now (issue 17).
                bool customersShown = false, datesShown = true;
                Ui.WhenShown<FilterForm>(f =>
                {
                    customersShown = Ui.Find<Panel>(f, "_pnCustomers").Visible;
                    datesShown = Ui.Find<Panel>(f, "_pnDates").Visible;
                    // "petr" typed in Latin letters must select Петров, as the asserts below
                    // check.
                    Ui.TypeOnKeyboard(Ui.Find<VirtualKeyboardFull>(f, "_virtualKeyboardFull"), "petr");
                    Ui.Press(f, "ОК");
                });
                Ui.Tap(debts.TextFilter);
                Assert.True(customersShown);
                Assert.False(datesShown);
                Assert.Equal("Петров", ((Common.DB.DebetDto)debts.List.BindingContext[debts.List.DataSource].Current).CustomerName);
                Assert.Equal(1, Ui.Rows(debts.List));
                // The customer filter is set on every view that takes it.
                Ui.Page(ui, "Оплаты");
                // The payments view receives the same filter text, and no payment matches it.
                Assert.Equal("petr", ui.ActiveView.TextFilter.Text);
                Assert.Equal(0, Ui.Rows(ui.ActiveView.List));

                // The stock list narrows as a product name is typed (after a pause in typing).
                Ui.Page(ui, "Остатки");
                // Setting the text directly starts the delayed query, so the test waits for the
                // single matching row (Хлеб).
                ui.ActiveView.TextFilter.Text = "hleb";
                Ui.WaitFor(() => Ui.Rows(ui.ActiveView.List) == 1);
                Assert.Equal(1, Ui.Rows(ui.ActiveView.List));
            }
        }

        [Fact]
        public void TheMainMenuOpensEverySectionAndExitClosesTheProgram()
        {
            using (var ui = new UiSession(withDatabase: false))
            {
                // The buttons are in the order of ViewOrder starting from its second entry and
                // ending with the route, so the captions seen match the shifted list.
                var buttons = new[] { "_btnRequest", "_btnSale", "_btnPayment", "_btnDebet", "_btnCoupure", "_btnStorCheck", "_btnGoodsBack", "_btnRest", "_btnRoute" };
                var shown = new List<string>();
                foreach (var button in buttons)
                {
                    // The handler is armed before the soft key opens the menu modally. The
                    // button's click then runs inside that menu's loop.
                    Ui.WhenShown<MainMenuForm>(m => Ui.Find<Button>(m, button).PerformClick());
                    Ui.Press(ui.Main, "Окна");
                    shown.Add(ui.Main.Text);
                }
                Assert.Equal(ViewOrder.Skip(1).Concat(ViewOrder.Take(1)), shown);

                Ui.WhenShown<MainMenuForm>(m => Ui.Find<Button>(m, "_btnExit").PerformClick());
                Ui.Press(ui.Main, "Окна");
                // Exit closes the program asynchronously, so the test waits for the main form to
                // be disposed. Close then skips its disposing steps.
                Ui.WaitFor(() => ui.Main.IsDisposed);
                Assert.True(ui.Main.IsDisposed);
            }
        }

        [Fact]
        public void ColumnSetupHidesAndReordersColumnsAndTheyStayAfterARestart()
        {
            using (var ui = new UiSession(withDatabase: false))
            {
                var settings = Path.Combine(ui.Session.AppPath, "sett", "PaymentUserControl.txt");
                // Deleting the settings file at the start and in finally keeps column settings
                // from passing between runs.
                File.Delete(settings);
                try
                {
                    Ui.Page(ui, "Оплаты");
                    Ui.WhenShown<ContextMenuForm>(m => Ui.Button(m, "Изм. колонки").PerformClick());
                    Ui.WhenShown<SetupGridForm>(f =>
                    {
                        var rows = Ui.Find<Panel>(f, "_list").Controls.OfType<ItemWithCheckBox>().ToList();
                        // Unchecking hides DocDate. Clicking Summa selects it, and Up moves it one
                        // place earlier.
                        rows.Single(r => r.Column.MappingName == "DocDate").Checked = false;
                        Ui.Raise(rows.Single(r => r.Column.MappingName == "Summa"), "OnClick", EventArgs.Empty);
                        Ui.Find<Button>(f, "_btnUp").PerformClick();
                        Ui.Press(f, "ОК");
                    });
                    Ui.Press(ui.Main, "Меню");

                    var expected = new[] { "ReadOnly", "Number", "Summa", "CustomerName", "CurrencyName" };
                    Assert.Equal(expected, Ui.Columns(ui.ActiveView.List));
                    // Restart runs Close, which saves the grid settings, and the new session has
                    // to load the same column order.
                    using (var again = ui.Restart())
                    {
                        Ui.Page(again, "Оплаты");
                        Assert.Equal(expected, Ui.Columns(again.ActiveView.List));
                    }
                }
                finally
                {
                    File.Delete(settings);
                }
            }
        }

        [Fact]
        public void CustomerInfoAndTheCustomerSearchOpen()
        {
            using (var ui = new UiSession(withDatabase: true))
            {
                string info = null;
                Ui.WhenShown<CustomerInfoForm>(f =>
                {
                    info = Ui.Find<TextBox>(f, "_customerInfo").Text;
                    Ui.Press(f, "Закрыть");
                });
                // The info button shows the active route view's current customer, which is
                // expected to be Иванов.
                Ui.Find<Button>(ui.ActiveView, "_btnInfo").PerformClick();
                Assert.Contains("Иванов", info);

                string total = null;
                Ui.WhenShown<SearchCustomerForm>(f =>
                {
                    Ui.Find<TextBox>(f, "_edName").Text = "petr";
                    // The name filter is applied after a pause, so the test waits until the grid
                    // shows the single match.
                    Ui.WaitFor(() => Ui.Rows(Ui.Find<DataGrid>(f, "_grList")) == 1);
                    total = Ui.Find<Label>(f, "_lbInfo").Text;
                    Ui.Press(f, "ОК");
                });
                var customer = ui.Commands.ShowSearchCustomer();
                Assert.Equal("Петров", customer.Name);
                // Петров's footer total, 250.50, is the amount the route total adds on top of
                // Иванов's.
                Assert.Equal("Итого: 250.50", total);
            }
        }

        [Fact]
        public void SettingsAreSavedAndReadBackAfterARestart()
        {
            using (var ui = new UiSession(withDatabase: false))
            {
                var printerShown = true;
                Ui.WhenShown<MainMenuForm>(m => Ui.Find<Button>(m, "_btnSettings").PerformClick());
                Ui.WhenShown<SettingsForm>(f =>
                {
                    printerShown = Ui.Find<Panel>(f, "_pnPrinterSett").Visible;
                    Ui.Find<TextBox>(f, "_edUserName").Text = "UiTests2";
                    Ui.Find<TextBox>(f, "_edHost").Text = "127.0.0.1";
                    // Index 2 of the route action list is read back after the restart as the text
                    // "Открыть дебеторку".
                    Ui.Find<ComboBox>(f, "_edRouteAction").SelectedIndex = 2;
                    Ui.Find<CheckBox>(f, "_edShowUpDown").Checked = true;
                    Ui.Find<CheckBox>(f, "_edAllowScroll").Checked = false;
                    Ui.Press(f, "ОК");
                });
                Ui.Press(ui.Main, "Окна");
                // There is no Bluetooth radio here, so the printer choice is not offered.
                Assert.False(printerShown);

                using (var again = ui.Restart())
                {
                    string[] read = null;
                    Ui.WhenShown<SettingsForm>(f =>
                    {
                        read = new[]
                        {
                            Ui.Find<TextBox>(f, "_edUserName").Text, Ui.Find<TextBox>(f, "_edHost").Text,
                            Ui.Find<ComboBox>(f, "_edRouteAction").Text, Ui.Find<CheckBox>(f, "_edShowUpDown").Checked.ToString(),
                            Ui.Find<CheckBox>(f, "_edAllowScroll").Checked.ToString()
                        };
                        Ui.Press(f, "Отменить");
                    });
                    // ShowSettings is called directly on the restarted session, and the armed
                    // handler reads the fields that were loaded.
                    again.Commands.ShowSettings();
                    Assert.Equal(new[] { "UiTests2", "127.0.0.1", "Открыть дебеторку", "True", "False" }, read);
                    // The up/down checkbox that was saved makes the active view show its scroller
                    // after the restart.
                    Assert.True(Ui.Field<UpDownScroller>(again.ActiveView, "_upDown").Visible);
                }
            }
        }

        [Fact]
        public void TheDateListFitsALandscapeScreen()
        {
            using (var ui = new UiSession(withDatabase: true))
            {
                Ui.Page(ui, "Дебеторка");
                // Wider than the height below the caption.
                ui.Session.FormsManager.GetForm<FilterForm>().ClientSize = new System.Drawing.Size(320, 188);
                int bottom = 0, height = 0;
                Ui.WhenShown<FilterForm>(f =>
                {
                    bottom = Ui.Find<Panel>(f, "_pnDates").Bottom;
                    height = f.ClientSize.Height;
                    Ui.Press(f, "Отменить");
                });
                Ui.Tap(ui.ActiveView.DateFilter);
                // The dates panel must end inside the client area, at a bottom edge between 1 and
                // the form's height.
                Assert.InRange(bottom, 1, height);
            }
        }

        [Fact]
        public void DraggingAListScrollsItAndStopsAtItsEnds()
        {
            using (var ui = new UiSession(withDatabase: true))
            {
                ui.Session.AppSettings.AllowAutoScroll = true;
                var grid = ui.ActiveView.List;
                // The horizontal scroll bar is read through DataGrid's non-public HorizScrollBar
                // property.
                var bar = (ScrollBar)typeof(DataGrid).GetProperty("HorizScrollBar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid, null);

                Drag(grid, 200, -600);
                Assert.True(bar.Value > 0);
                // For a scroll bar, Maximum − LargeChange + 1 is the highest value that can be
                // scrolled to, so a 600 px drag left reaches the right end.
                Assert.Equal(bar.Maximum - bar.LargeChange + 1, bar.Value);
                // A 900 px drag right scrolls back and stops at 0.
                Drag(grid, 20, 900);
                Assert.Equal(0, bar.Value);
            }
        }

        /// <summary>The stylus goes down on a row at x and moves by dx in steps of 20 pixels.</summary>
        private static void Drag(DataGrid grid, int x, int dx)
        {
            const int y = 40;
            Ui.Raise(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            // Moves are raised every 20 px in the direction of dx. For dx = −600 that is 30 moves,
            // from offset 0 to −580, before the button is released at x − 600.
            for (int moved = 0; Math.Abs(moved) < Math.Abs(dx); moved += Math.Sign(dx) * 20)
                Ui.Raise(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x + moved, y, 0));
            Ui.Raise(grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x + dx, y, 0));
            Application.DoEvents();
        }
    }

    /// <summary>
    /// "Выше" and "Ниже" in the column setup (issue 11, item 3).
    /// </summary>
    public class SetupGridFormTests
    {
        [Fact]
        public void UpAndDownMoveTheChosenColumnAndWrapAtTheEnds()
        {
            using (var ui = new UiSession(withDatabase: false))
            {
                // The handler is armed first, because ShowGridSettings opens the setup form
                // modally and only returns once OK is pressed.
                Ui.WhenShown<SetupGridForm>(f =>
                {
                    var rows = Ui.Find<Panel>(f, "_list").Controls.OfType<ItemWithCheckBox>().ToList();
                    // LicenceExpired is moved up, and CustomerAddress1 is moved down.
                    Ui.Raise(rows.Single(r => r.Column.MappingName == "LicenceExpired"), "OnClick", EventArgs.Empty);
                    Ui.Find<Button>(f, "_btnUp").PerformClick();
                    Ui.Raise(rows.Single(r => r.Column.MappingName == "CustomerAddress1"), "OnClick", EventArgs.Empty);
                    Ui.Find<Button>(f, "_btnDown").PerformClick();
                    Ui.Press(f, "ОК");
                });
                var columns = ui.Commands.ShowGridSettings(ui.ActiveView.List, GridDefinitions.RouteGrid());

                // The top column went to the bottom; the address went one row down.
                Assert.Equal(new[] { "CustomerName", "CustomerPhone", "CustomerAddress1", "Debet", "LicenceExpired" },
                    columns.Select(c => c.MappingName));
            }
        }
    }
}
