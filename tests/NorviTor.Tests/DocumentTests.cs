/*
 * Drives whole document workflows the way a user would: commands, controllers and real forms,
 * typing, taps and menu picks, with dialogs answered in the order they appear. Every test opens a
 * DocumentSession with a seeded database, which is disposed at the end. Each test then checks the
 * saved rows with direct SQL, or checks the list objects the controllers hold. The helpers reach
 * private form fields by name through Field, so renaming a control breaks them. Prices, counts,
 * parent links, history figures, scrolling, notes, GPS state and deletion are covered.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using Common.GPS;
using NorviTor.Controls;
using Xunit;
using static NorviTor.Tests.DocumentSession;

namespace NorviTor.Tests
{
    /// <summary>
    /// The document jobs through the program's own commands, forms and controllers; each saved
    /// document is read back from the database.
    /// </summary>
    public class DocumentTests
    {
        /// <summary>Taps the product's row in the pick and types the count on the keypad.</summary>
        private static void Pick(Form form, int prodId, string count)
        {
            // The pick list and the details panel are private fields of the form, taken by name.
            var podbor = Field<PodborController>(form, "_controller");
            var details = Field<DocDetails>(form, "_docDetails");
            var rows = podbor.ListSource.Cast<ProdRestDto>().ToList();
            // The row index is the product's position in the controller's ListSource, so the grid
            // rows must follow that order. A missing product gives -1.
            details.ProdList.CurrentRowIndex = rows.FindIndex(p => p.ProdId == prodId);
            // The box is cleared first so the typed count replaces any earlier value instead of
            // extending it.
            details.ProdCount.Text = string.Empty;
            Type(details.ProdCount, count);
        }

        private static void Goods(Form form)
        {
            // A tap moves the focus to the button, so the box left behind takes its value.
            var button = Field<Button>(form, "_btnGoods2");
            button.Focus();
            button.PerformClick();
        }

        private static DocDto Listed(DocumentSession s, DocType type, string number)
        {
            // Request goes to the request list and every other type to the sale list.
            DocController list = type == DocType.Request ? (DocController)s.Controller<RequestController>() : s.Controller<SaleController>();
            // Null when no document has that number; it throws if two do.
            return list.ListSource.Cast<DocDto>().SingleOrDefault(d => d.Number == number);
        }

        private static object[] Line(DocumentSession s, string number, int prodId)
        {
            using (var connection = new System.Data.SqlServerCe.SqlCeConnection(TestDatabase.ConnectionString(s.DbPath)))
            {
                connection.Open();
                // Reads one line of a document straight from the database, found by document
                // number and product. Only the first matching row is read.
                var command = new System.Data.SqlServerCe.SqlCeCommand(
                    "select det.cnt, det.un, det.qty, det.price from ord_det det join ord_hd d on d.id = det.ord_id where d.num = @num and det.prod_id = @p", connection);
                command.Parameters.AddWithValue("@num", number);
                command.Parameters.AddWithValue("@p", prodId);
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    // Typed as the columns are stored: decimal count, short unit, int quantity and
                    // decimal price. The asserted arrays must use the same types.
                    return new object[] { reader.GetDecimal(0), reader.GetInt16(1), reader.GetInt32(2), reader.GetDecimal(3) };
                }
            }
        }

        [Fact]
        public void NewRequestIsSavedWithItsLinesAndListedWithItsTotal()
        {
            using (var s = new DocumentSession())
            {
                // The command is followed by one handler per expected dialog, here only the
                // document form; "ОК" saves it.
                Dialogs(() => s.Commands.CreateNewRequest(TestDatabase.CustomerId), form =>
                {
                    Goods(form);
                    Pick(form, TestDatabase.MilkId, "4");
                    Menu(form, "ОК");
                });

                // The customer's cash price, less the customer's 5 %.
                Assert.Equal(new object[] { 4m, (short)1, 1, 12.50m }, Line(s, "42", TestDatabase.MilkId));
                Assert.Equal(TestDatabase.CustomerId, s.Scalar("select cust_id from ord_hd where num = '42'"));
                // 4 x 12.50 x 1 = 50.00, less 5 % (2.50), gives 47.50.
                Assert.Equal(47.50m, Listed(s, DocType.Request, "42").Total);
                // The GPS log holds one row: type 10, the new request.
                Assert.Equal((short)10, s.Scalar("select type from svc_gps"));
            }
        }

        [Fact]
        public void CopyOfTheCurrentRequestIsANewRequestAtTodaysPrices()
        {
            using (var s = new DocumentSession())
            {
                var request = Listed(s, DocType.Request, "41");
                // An edit closed first: the copy must not be taken for that edit.
                Dialogs(() => s.Commands.ShowEditRequestForm(request),
                    form => Menu(form, "Отменить"),
                    Answer("закрыть накладную", DialogResult.Yes));

                // The copy is saved as number "42" with "41" as its parent.
                Dialogs(() => s.Commands.CreateNewDocByCurr(request), form => Menu(form, "ОК"));

                // The copy carries today's prices, 12.50 and 1.50; the original below keeps its
                // stored 12.00.
                Assert.Equal(new object[] { 3m, (short)1, 1, 12.50m }, Line(s, "42", TestDatabase.MilkId));
                Assert.Equal(new object[] { 2m, (short)2, 10, 1.50m }, Line(s, "42", TestDatabase.BreadId));
                Assert.Equal(new object[] { 3m, (short)1, 1, 12.00m }, Line(s, "41", TestDatabase.MilkId));
                Assert.Equal(TestDatabase.RequestId, s.Scalar("select parent_id from ord_hd where num = '42'"));
                // Logged as a new request (10), not as an edit of the request first opened (11).
                Assert.Equal((short)10, s.Scalar("select type from svc_gps"));

                // "По последнему": the customer's newest request is the copy just made.
                Dialogs(() => s.Commands.CreateNewDocByLast(TestDatabase.CustomerId, DocType.Request), form => Menu(form, "ОК"));
                // The copy made "By last" is "43", and its parent is "42", the newest request of
                // the customer.
                Assert.Equal(s.Scalar("select id from ord_hd where num = '42'"), s.Scalar("select parent_id from ord_hd where num = '43'"));
                Assert.Equal(new object[] { 2m, (short)2, 10, 1.50m }, Line(s, "43", TestDatabase.BreadId));
            }
        }

        [Fact]
        public void EditedRequestKeepsItsPricesAndSavesTheNewCount()
        {
            using (var s = new DocumentSession())
            {
                var request = Listed(s, DocType.Request, "41");
                Dialogs(() => s.Commands.ShowEditRequestForm(request), form =>
                {
                    Goods(form);
                    // The count becomes 7 on the line that already exists.
                    Pick(form, TestDatabase.MilkId, "7");
                    Menu(form, "ОК");
                });

                // The stored 12.00 stays, though the customer's price is 12.50 today.
                Assert.Equal(new object[] { 7m, (short)1, 1, 12.00m }, Line(s, "41", TestDatabase.MilkId));
                Assert.Equal(new object[] { 2m, (short)2, 10, 1.25m }, Line(s, "41", TestDatabase.BreadId));
                // Still two lines: the edit changed the milk line rather than adding a second one.
                Assert.Equal(2, s.Scalar("select count(*) from ord_det where ord_id = @id", "@id", TestDatabase.RequestId));
                Assert.Equal(109m, request.Total);
            }
        }

        [Fact]
        public void CancelledEditLeavesTheListedRequestAsItWas()
        {
            using (var s = new DocumentSession())
            {
                var request = Listed(s, DocType.Request, "41");
                Dialogs(() => s.Commands.ShowEditRequestForm(request), form =>
                {
                    // The discount box and the count are changed on the form, and the listed
                    // request already shows discount 10 before the cancel.
                    var discount = Field<TextBox>(form, "_edDiscR");
                    discount.Focus();
                    discount.Text = "10";
                    Goods(form);
                    Pick(form, TestDatabase.MilkId, "9");
                    Assert.Equal((short)10, request.Discount);
                    Menu(form, "Отменить");
                }, Answer("закрыть накладную", DialogResult.Yes));

                // After the cancel the listed object is back: no discount, and a total of 3 x
                // 12.00 + 2 x 1.25 x 10 = 61.
                Assert.Null(request.Discount);
                Assert.Equal(61m, request.Total);
                Assert.Equal(new object[] { 3m, (short)1, 1, 12.00m }, Line(s, "41", TestDatabase.MilkId));
            }
        }

        [Fact]
        public void TheDocumentOfADebtOpensOnlyWithTheEditRight()
        {
            using (var s = new DocumentSession(d =>
            {
                // Before the session starts, the seeded request is tied to the debt and the
                // REQUESTEDIT right in conf is set to '0'.
                d.Execute("update ord_hd set deb_id = @d where id = @id", "@d", TestDatabase.DebetId, "@id", TestDatabase.RequestId);
                d.Execute("insert into conf (sect, name, value) values ('ADMIN', 'REQUESTEDIT', '0')");
            }))
            {
                // Only the access-denied message is expected; no document form may open.
                Dialogs(() => s.Commands.ShowByDebetDoc(TestDatabase.DebetId), Answer(AdminHelper.AccessDenied, DialogResult.OK));
            }
        }

        [Fact]
        public void SaleFromARequestTakesItsCustomerAndLinesAndTheAgentsStorage()
        {
            using (var s = new DocumentSession())
            {
                var request = Listed(s, DocType.Request, "41");
                Dialogs(() => s.Commands.CreateNewSale(request), form => Menu(form, "ОК"));

                // The first sale gets number "1".
                var sale = Listed(s, DocType.Sale, "1");
                Assert.Equal(TestDatabase.CustomerId, sale.CustomerId);
                Assert.Equal(TestDatabase.StorageId, s.Scalar("select dep_id from ord_hd where id = @id", "@id", sale.Id));
                Assert.Equal(TestDatabase.RequestId, s.Scalar("select parent_id from ord_hd where id = @id", "@id", sale.Id));
                // The sale takes the request's lines at today's prices, 12.50 and 1.50, not at the
                // request's stored prices.
                Assert.Equal(new object[] { 3m, (short)1, 1, 12.50m }, Line(s, "1", TestDatabase.MilkId));
                Assert.Equal(new object[] { 2m, (short)2, 10, 1.50m }, Line(s, "1", TestDatabase.BreadId));
            }
        }

        [Fact]
        public void RequestFromAStoreCheckShowsTheShelfAndTheLastRequest()
        {
            using (var s = new DocumentSession())
            {
                var storCheck = s.Controller<StorCheckController>().ListSource.Cast<DocDto>().Single(d => d.Id == StorCheckId);
                Dialogs(() => s.Commands.CreateNewRequestByStorCheckAndLastRequest(storCheck), form =>
                {
                    var milk = Field<PodborController>(form, "_controller").ListSource.Cast<ProdRestDto>().Single(p => p.ProdId == TestDatabase.MilkId);
                    // On the pick, milk shows the store check's shelf count of 6 and the last
                    // request's 3.
                    Assert.Equal(6m, milk.CurrentRest);
                    Assert.Equal(3m, milk.LastUnloadCnt);
                    Goods(form);
                    Pick(form, TestDatabase.MilkId, "5");
                    Menu(form, "ОК");
                });

                // The new request records two parents: the last request as parent_id and the store
                // check as parent2_id.
                Assert.Equal(TestDatabase.RequestId, s.Scalar("select parent_id from ord_hd where num = '42'"));
                Assert.Equal(StorCheckId, s.Scalar("select parent2_id from ord_hd where num = '42'"));
                Assert.Equal(new object[] { 5m, (short)1, 1, 12.50m }, Line(s, "42", TestDatabase.MilkId));
            }
        }

        [Fact]
        public void PickedProductGroupFiltersThePick()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Commands.CreateNewRequest(TestDatabase.CustomerId), form =>
                {
                    Goods(form);
                    var details = Field<DocDetails>(form, "_docDetails");
                    // Enter on the goods tab opens the groups.
                    WndApiHelper.SendMessage(details.ProdList.Handle, WndMessages.WM_KEYDOWN, new IntPtr((int)Keys.Enter), IntPtr.Zero);
                    Assert.Equal("Молочные", Field<TextBox>(form, "_edProdGroup").Text);
                    var shown = Field<PodborController>(form, "_controller").ListSource.Cast<ProdRestDto>().Select(p => p.ProdId);
                    // Once the group is chosen, the pick holds only milk.
                    Assert.Equal(new[] { TestDatabase.MilkId }, shown);
                    Menu(form, "Отменить");
                }, groups =>
                {
                    var tree = Field<TreeView>(groups, "_tvGroups");
                    tree.ExpandAll();
                    // The group is taken from the second level of the tree, under the root nodes.
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Text == "Молочные");
                    Assert.Equal("Молочные", tree.SelectedNode.Text);
                    Menu(groups, "ОК");
                }, Answer("закрыть накладную", DialogResult.Yes));
            }
        }

        [Fact]
        public void SaleHistoryOfAProductShowsItsSalesStockAndProperties()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Commands.CreateNewRequest(TestDatabase.CustomerId), form =>
                {
                    Goods(form);
                    // An empty count selects the milk row without putting it on the document.
                    Pick(form, TestDatabase.MilkId, string.Empty);
                    // The sale-history command is run from the form's menu table by its label,
                    // with the milk row current.
                    Field<System.Collections.Generic.Dictionary<string, EventHandler>>(form, "_commands")["История продаж"](form, EventArgs.Empty);
                    Menu(form, "Отменить");
                }, history =>
                {
                    var sales = (BindingSource)Field<DataGrid>(history, "_grList").DataSource;
                    var sale = sales.Cast<SaleHistoryDto>().Single();
                    Assert.Equal(4m, sale.Count);
                    // One sale of 4 for 44.00.
                    Assert.Equal(44m, sale.Summa);
                    Assert.Equal("Итого: 44.00", Field<Label>(history, "_lbListInfo").Text);
                    Assert.Equal("Склад", ((BindingSource)Field<DataGrid>(history, "_grRest").DataSource).Cast<RestDto>().Single().StorageName);
                    // 50 in store less the 4 of the delivered sale not yet closed (state below 3).
                    Assert.Equal("Всего остаток: 46.000", Field<Label>(history, "_lbRestInfo").Text);
                    // The product's properties are a name/value table, turned into a dictionary
                    // for lookup by label.
                    var info = ((System.Data.DataTable)Field<DataGrid>(history, "_grAddInfo").DataSource).Rows.Cast<System.Data.DataRow>()
                        .ToDictionary(r => (string)r["name"], r => (string)r["value"]);
                    Assert.Equal("Молоко", info["Наименование"]);
                    Assert.Equal("Молочные", info["Группа"]);
                    Assert.Equal("шт", info["ЕИ"]);
                    Menu(history, "Закрыть");
                }, Answer("закрыть накладную", DialogResult.Yes));
            }
        }

        [Fact]
        public void CustomerHistoryListsEachLineAndEachProduct()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Commands.ShowSaleHistoryByCustomer("Иванов", TestDatabase.CustomerId), history =>
                {
                    var lines = ((BindingSource)Field<DataGrid>(history, "_grList").DataSource).Cast<HistoryByCustomerDto>().ToList();
                    var products = ((BindingSource)Field<DataGrid>(history, "_grListGrouped").DataSource).Cast<HistoryByCustomerGroupedDto>().ToList();
                    // Two lines of 44 and 12, one per product, so the total label shows 56.00.
                    Assert.Equal(new[] { 44m, 12m }, lines.Select(l => l.Summa).OrderByDescending(x => x));
                    Assert.Equal(new[] { "Молоко", "Хлеб" }, products.Select(p => p.ProductName).OrderBy(x => x));
                    Assert.Equal("Итого: 56.00", Field<Label>(history, "_lbInfo").Text);
                    Menu(history, "Закрыть");
                });
            }
        }

        /// <summary>A tap on the scroller's down button, as the pen gives it.</summary>
        private static void ScrollDown(UpDownScroller scroller)
        {
            // The tap is 5 pixels below the up button's height plus its indent, so it lands on the
            // down button.
            int y = Field<int>(scroller, "BTN_HEIGHT") + Field<int>(scroller, "BTN_Y_INDENT") + 5;
            var tap = new MouseEventArgs(MouseButtons.Left, 1, 5, y, 0);
            // The protected handlers are called through reflection on Control. Invoke dispatches
            // to the scroller's overrides, as a pen press and release would.
            typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(scroller, new object[] { tap });
            typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(scroller, new object[] { tap });
        }

        [Fact]
        public void SaleHistoryScrollerMovesTheVisibleTabsRow()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Commands.ShowSaleHistory("Молоко", TestDatabase.MilkId, "Иванов", TestDatabase.CustomerId), history =>
                {
                    // Tab 2 is the one with the properties grid, and the tap moves that grid from
                    // row 0 to row 1.
                    Field<TabControl>(history, "tcMain").SelectedIndex = 2;
                    ScrollDown(Field<UpDownScroller>(history, "_upDown"));
                    Assert.Equal(1, Field<DataGrid>(history, "_grAddInfo").CurrentRowIndex);
                    Menu(history, "Закрыть");
                });
            }
        }

        [Fact]
        public void StockHistoryWithoutACustomerScrollsTheGridOfTheShownTab()
        {
            using (var s = new DocumentSession())
            {
                // From the stock list: no customer, so the sales tab is gone.
                Dialogs(() => s.Commands.ShowSaleHistory("Молоко", TestDatabase.MilkId, string.Empty, 0), history =>
                {
                    // Without the sales tab, the properties grid is at tab 1, and the scroller
                    // must follow the tab actually shown.
                    Field<TabControl>(history, "tcMain").SelectedIndex = 1;
                    ScrollDown(Field<UpDownScroller>(history, "_upDown"));
                    Assert.Equal(1, Field<DataGrid>(history, "_grAddInfo").CurrentRowIndex);
                    Menu(history, "Закрыть");
                });
            }
        }

        [Fact]
        public void CustomerHistoryScrollerMovesTheListAndEachGridKeepsItsOwnColumns()
        {
            using (var s = new DocumentSession())
            {
                var settings = System.IO.Path.Combine(s.Session.AppPath, "sett");
                // The "sett" folder is removed afterwards only if this test created it, so
                // existing settings are left alone.
                bool hadSettings = System.IO.Directory.Exists(settings);
                try
                {
                    Dialogs(() => s.Commands.ShowSaleHistoryByCustomer("Иванов", TestDatabase.CustomerId), history =>
                    {
                        var list = Field<DataGrid>(history, "_grList");
                        ScrollDown(Field<UpDownScroller>(history, "_upDown"));
                        Assert.Equal(1, list.CurrentRowIndex);

                        // Saved as the program saves on exit, then read back for the "Все" grid.
                        s.Grids.SaveGridSettings();
                        s.Grids.LoadGridSettings(list, history.Name);
                        var columns = list.TableStyles[0].GridColumnStyles.Cast<DataGridColumnStyle>().Select(c => c.MappingName);
                        Assert.Contains("DocDate", columns);
                        Menu(history, "Закрыть");
                    });
                }
                finally
                {
                    if (!hadSettings && System.IO.Directory.Exists(settings))
                        System.IO.Directory.Delete(settings, true);
                }
            }
        }

        [Fact]
        public void NotesWithoutALastDeliveryLeaveItsUnitEmpty()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Commands.CreateNewRequest(TestDatabase.CustomerId), form =>
                {
                    Goods(form);
                    Pick(form, TestDatabase.MilkId, "1");
                    // The extra-info dialog opens for the picked milk row, which is still the
                    // current row when the handler below checks it.
                    Field<DocDetails>(form, "_docDetails").BtnDopInfo.PerformClick();
                    var milk = (ProdRestDto)Field<PodborController>(form, "_controller").ListSource.Current;
                    Assert.Equal("срочно", milk.DocNotes);
                    // With no earlier delivery, the old unit stays null and its name is an empty
                    // string, not a null reference.
                    Assert.Null(milk.DocOldUnitType);
                    Assert.Equal(string.Empty, milk.DocOldUnitTypeName);
                    Menu(form, "Отменить");
                }, info =>
                {
                    var notes = Field<TextBox>(info, "_edNotes");
                    notes.Focus();
                    Type(notes, "срочно");
                    Menu(info, "ОК");
                }, Answer("закрыть накладную", DialogResult.Yes));
            }
        }

        [Fact]
        public void APayTypeChosenOnceRepricesTheLines()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Commands.CreateNewRequest(TestDatabase.CustomerId), form =>
                {
                    // Index 1 of the pay-type box chooses non-cash before any line exists, so the
                    // line takes the non-cash price of 13.00.
                    Field<ComboBox>(form, "_edPayTypeR").SelectedIndex = 1;
                    Goods(form);
                    Pick(form, TestDatabase.MilkId, "4");
                    Menu(form, "ОК");
                });

                // The customer's non-cash price.
                Assert.Equal(new object[] { 4m, (short)1, 1, 13.00m }, Line(s, "42", TestDatabase.MilkId));
            }
        }

        [Fact]
        public void ExtraInfoOpenedForTwoProductsInARowKeepsEachOnesNote()
        {
            using (var s = new DocumentSession())
            {
                string shownForBread = null;
                Dialogs(() => s.Commands.CreateNewRequest(TestDatabase.CustomerId), form =>
                {
                    Goods(form);
                    Pick(form, TestDatabase.MilkId, "1");
                    Field<DocDetails>(form, "_docDetails").BtnDopInfo.PerformClick();
                    // The dialog helper sees the reused form closed before it is shown again.
                    for (var until = DateTime.Now.AddMilliseconds(200); DateTime.Now < until; )
                        Application.DoEvents();
                    Pick(form, TestDatabase.BreadId, "2");
                    Field<DocDetails>(form, "_docDetails").BtnDopInfo.PerformClick();
                    Menu(form, "ОК");
                }, info =>
                {
                    var keyboard = Field<VirtualKeyboardFull>(info, "_virtualKeyboardFull");
                    Field<TextBox>(info, "_edNotes").Focus();
                    Ui.TypeOnKeyboard(keyboard, "note");
                    // A press on the keyboard's window takes the focus; letters typed after it count too.
                    WndApiHelper.SendMessage(keyboard.Handle, WndMessages.WM_LBUTTONDOWN, new IntPtr(1), new IntPtr(0x10001));
                    WndApiHelper.SendMessage(keyboard.Handle, 0x202 /* WM_LBUTTONUP */, IntPtr.Zero, new IntPtr(0x10001));
                    // The "a" typed after the press must still reach the notes, giving "notea" for
                    // milk.
                    Ui.TypeOnKeyboard(keyboard, "a");
                    Menu(info, "ОК");
                }, info =>
                {
                    // The reused dialog has to open empty for bread; if milk's note carried over,
                    // this value would not be empty.
                    shownForBread = Field<TextBox>(info, "_edNotes").Text;
                    Field<TextBox>(info, "_edNotes").Focus();
                    Ui.TypeOnKeyboard(Field<VirtualKeyboardFull>(info, "_virtualKeyboardFull"), "b");
                    Menu(info, "ОК");
                });

                const string notes = "select det.notes from ord_det det join ord_hd d on d.id = det.ord_id where d.num = '42' and det.prod_id = @p";
                Assert.Equal(string.Empty, shownForBread);
                Assert.Equal("notea", s.Scalar(notes, "@p", TestDatabase.MilkId));
                Assert.Equal("b", s.Scalar(notes, "@p", TestDatabase.BreadId));
            }
        }

        [Fact]
        public void NewStoreCheckKeepsTheShelfCountAndTheLastDelivery()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Controller<StorCheckController>().Add_Click(null, EventArgs.Empty), form =>
                {
                    // The customer search opens a chooser, which ChooseCustomer answers with the
                    // seeded customer.
                    Field<Button>(form, "_btnCustomerSearchS").PerformClick();
                    Goods(form);
                    Pick(form, TestDatabase.MilkId, "6");
                    Field<DocDetails>(form, "_docDetails").BtnDopInfo.PerformClick();
                    Menu(form, "ОК");
                }, ChooseCustomer(TestDatabase.CustomerId), info =>
                {
                    // Typed on the form's keyboard into the box last tapped.
                    var oldCount = Field<TextBox>(info, "_edOldCnt");
                    oldCount.Focus();
                    Type(oldCount, "10");
                    var notes = Field<TextBox>(info, "_edNotes");
                    notes.Focus();
                    Type(notes, "витрина");
                    Menu(info, "ОК");
                });

                // The store check is document type 3 and the first of its kind, so its number is
                // "1".
                Assert.Equal((short)3, s.Scalar("select type_id from ord_hd where num = '1'"));
                Assert.Equal(6m, s.Scalar("select cnt from ord_det where prod_id = @p and ord_id = (select id from ord_hd where type_id = 3 and num = '1')", "@p", TestDatabase.MilkId));
                // The old count typed in the info dialog is saved in old_cnt, next to the shelf
                // count of 6 in cnt.
                Assert.Equal(10m, s.Scalar("select old_cnt from ord_det where prod_id = @p and ord_id = (select id from ord_hd where type_id = 3 and num = '1')", "@p", TestDatabase.MilkId));
                Assert.Equal("витрина", s.Scalar("select notes from ord_det where prod_id = @p and ord_id = (select id from ord_hd where type_id = 3 and num = '1')", "@p", TestDatabase.MilkId));
                // The last delivery date box shows today when untouched, and so it is saved.
                Assert.Equal(DateTime.Today, s.Scalar("select old_cnt_date from ord_det where prod_id = @p and ord_id = (select id from ord_hd where type_id = 3 and num = '1')", "@p", TestDatabase.MilkId));
            }
        }

        [Fact]
        public void NewGoodsBackIsSaved()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Controller<GoodsBackController>().Add_Click(null, EventArgs.Empty), form =>
                {
                    Field<Button>(form, "_btnCustomerSearchS").PerformClick();
                    Goods(form);
                    Pick(form, TestDatabase.BreadId, "3");
                    Menu(form, "ОК");
                }, ChooseCustomer(TestDatabase.CustomerId));

                // The goods back is saved as type 4 with the chosen customer and a count of 3
                // bread.
                Assert.Equal(TestDatabase.CustomerId, s.Scalar("select cust_id from ord_hd where type_id = 4"));
                Assert.Equal(3m, s.Scalar("select det.cnt from ord_det det join ord_hd d on d.id = det.ord_id where d.type_id = 4 and det.prod_id = @p", "@p", TestDatabase.BreadId));
            }
        }

        [Fact]
        public void DocumentsClosedWithoutSavingPutGpsBackOnItsTimetable()
        {
            using (var s = new DocumentSession())
            {
                var gps = s.Session.GpsManager;
                Dialogs(() => s.Controller<StorCheckController>().Add_Click(null, EventArgs.Empty),
                    form => Menu(form, "Отменить"), Answer("закрыть накладную", DialogResult.Yes));
                // After each document is closed without saving, GPS must be back in its Execution
                // state.
                Assert.Equal(GPSState.Execution, gps.GPSState);

                Dialogs(() => s.Controller<GoodsBackController>().Add_Click(null, EventArgs.Empty),
                    form => Menu(form, "Отменить"), Answer("закрыть накладную", DialogResult.Yes));
                Assert.Equal(GPSState.Execution, gps.GPSState);

                Dialogs(() => s.Commands.ShowEditRequestForm(Listed(s, DocType.Request, "41")),
                    form => Menu(form, "Отменить"), Answer("закрыть накладную", DialogResult.Yes));
                Assert.Equal(GPSState.Execution, gps.GPSState);

                // No confirmation is answered here: the payment form closes on "Отменить" without
                // one.
                Dialogs(() => s.Controller<PaymentController>().Add_Click(null, EventArgs.Empty), form => Menu(form, "Отменить"));
                Assert.Equal(GPSState.Execution, gps.GPSState);
            }
        }

        [Fact]
        public void DeletedRequestLeavesTheDatabaseAndTheList()
        {
            using (var s = new DocumentSession())
            {
                var requests = s.Controller<RequestController>();
                // The request to delete is made current in the list first, because Delete_Click
                // acts on the current item.
                requests.ListSource.Position = requests.ListSource.IndexOf(Listed(s, DocType.Request, "41"));
                Dialogs(() => requests.Delete_Click(null, EventArgs.Empty), Answer("Удалить?", DialogResult.Yes));

                // Both the lines and the header are gone, and the controller's list no longer
                // holds number "41".
                Assert.Equal(0, s.Scalar("select count(*) from ord_det where ord_id = @id", "@id", TestDatabase.RequestId));
                Assert.Equal(0, s.Scalar("select count(*) from ord_hd where id = @id", "@id", TestDatabase.RequestId));
                Assert.Null(Listed(s, DocType.Request, "41"));
            }
        }
    }
}
