/*
 * Drives the main form's list pages and the new-request dialog of a DocumentSession, and checks
 * them by what they draw and hold. Captions must paint dark pixels, and a list grid must ignore
 * typed keys, taps below its rows or on its headers, and Delete. The product pick must filter by
 * typed text, and the stock list must survive a group with no products. Focused and
 * TypeWhereFocused send keys to whichever control holds the focus, as the keypad would.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Controls;
using Xunit;
using static NorviTor.Tests.DocumentSession;

namespace NorviTor.Tests
{
    /// <summary>The list grids as the handheld's behave under Mono (issues 15 and 18).</summary>
    public class ListGridTests
    {
        /// <summary>
        /// Id of the group that is inserted with no products.
        /// </summary>
        private const int DrinksGroupId = 5;

        private static BaseUserControl View(DocumentSession s, string caption)
        {
            return Ui.Page(s.Commands.GetMainForm(), caption);
        }

        /// <summary>The control that has the keyboard focus, as a key from the keypad reaches it.</summary>
        private static Control Focused(Control root)
        {
            // Depth-first search: returns root if it has the focus, else the first focused control
            // in its children's subtrees, or null if none holds it.
            return root.Focused ? root : root.Controls.Cast<Control>().Select(Focused).FirstOrDefault(c => c != null);
        }

        private static void TypeWhereFocused(Form form, string text)
        {
            // One key at a time: the focus may move between keys.
            foreach (char c in text)
                Type(Focused(form), c.ToString());
        }

        /// <summary>Whether a control shows any dark pixel (its caption) inside its 3-pixel border.</summary>
        private static bool ShowsCaption(Control control)
        {
            // Draws the control at its own size and skips pixels within 3 of any edge, so a
            // control under 7 pixels wide or high always returns false. A pixel with brightness
            // below 0.3 counts as dark.
            using (var bitmap = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
                for (int x = 3; x < control.Width - 3; x++)
                    for (int y = 3; y < control.Height - 3; y++)
                        if (bitmap.GetPixel(x, y).GetBrightness() < 0.3f)
                            return true;
            }
            return false;
        }

        [Fact]
        public void SmallButtonsAndLabelsShowTheirCaptions()
        {
            using (var s = new DocumentSession())
            {
                var view = View(s, "Маршрут");
                Assert.True(ShowsCaption(view._btnNext));
                Assert.True(ShowsCaption(Field<Button>(view, "_btnHelp")));
                var labels = new bool[2];
                // The dialog's labels are measured inside the step and stored, because the dialog
                // is gone when Dialogs returns. Answer pairs the expected confirmation text with
                // Yes.
                Dialogs(() => s.Commands.CreateNewRequest(TestDatabase.CustomerId), form =>
                {
                    labels[0] = ShowsCaption(Field<Label>(form, "label1"));
                    labels[1] = ShowsCaption(Field<Label>(form, "label2"));
                    Menu(form, "Отменить");
                }, Answer("закрыть накладную", DialogResult.Yes));
                Assert.Equal(new[] { true, true }, labels);
            }
        }

        [Fact]
        public void AListGridTakesNoEditsNewRowsOrSorts()
        {
            using (var s = new DocumentSession())
            {
                var view = View(s, "Дебеторка");
                var grid = view.List;
                var form = grid.FindForm();
                // Column 1 of both rows is kept for comparison after every gesture. The tap points
                // lie 5 pixels inside a cell, below the last row, above the first cell in the
                // header, and at x = 3 in the row header.
                var shown = Enumerable.Range(0, 2).Select(r => grid[r, 1]).ToList();
                var first = grid.GetCellBounds(0, 1);
                var last = grid.GetCellBounds(1, 1);

                // A tap on a row, then the keypad: the cell stays as it was.
                Ui.Tap(grid, first.X + 5, first.Y + 5);
                TypeWhereFocused(form, "9");
                Ui.Tap(grid, last.X + 5, last.Y + 5);
                // Below the last row, where Mono's grid offers a new one.
                Ui.Tap(grid, last.X + 5, last.Bottom + 5);
                // A column header.
                Ui.Tap(grid, first.X + 5, first.Y - 5);
                // A row chosen by its header, then Delete as the message loop hands it on.
                Ui.Tap(grid, 3, first.Y + 5);
                // A WM_KEYDOWN for Delete goes through PreProcessControlMessage, and DoEvents then
                // runs whatever that posts.
                var delete = Message.Create(grid.Handle, (int)WndMessages.WM_KEYDOWN, new IntPtr((int)Keys.Delete), IntPtr.Zero);
                grid.PreProcessControlMessage(ref delete);
                Application.DoEvents();

                // Two rows with unchanged values mean that no edit, new row, sort or deletion took
                // effect.
                Assert.Equal(2, Ui.Rows(grid));
                Assert.Equal(shown, Enumerable.Range(0, 2).Select(r => grid[r, 1]));
            }
        }

        [Fact]
        public void AWordTypedIntoTheProductPickFiltersByAllItsLetters()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Commands.CreateNewRequest(TestDatabase.CustomerId), form =>
                {
                    // Opens the product pick, focuses its free-text box and types three letters,
                    // one key at a time; only the milk product may remain in the list.
                    Field<Button>(form, "_btnGoods2").PerformClick();
                    var box = Field<TextBox>(form, "_edFreeText");
                    box.Focus();
                    TypeWhereFocused(form, "мол");

                    Assert.Equal("мол", box.Text);
                    Assert.Equal(new[] { TestDatabase.MilkId },
                        Field<PodborController>(form, "_controller").ListSource.Cast<ProdRestDto>().Select(p => p.ProdId));
                    Menu(form, "Отменить");
                }, Answer("закрыть накладную", DialogResult.Yes));
            }
        }

        [Fact]
        public void TheStockListGoesThroughAnEmptyGroupAndBackToAFullOne()
        {
            using (var s = new DocumentSession(d =>
            {
                // The new group has no products, while 20 extra products in group 1 make the list
                // long enough to scroll.
                d.Execute("insert into prod_gr (id, name, parent) values (@id, 'Напитки', 1)", "@id", DrinksGroupId);
                for (int i = 0; i < 20; i++)
                    d.Execute("insert into prod (id, name, code, group_id, un) values (@id, @name, @code, 1, 1)",
                        "@id", 100 + i, "@name", "Сок " + i, "@code", "S" + i);
            }))
            {
                var view = View(s, "Остатки");
                var rest = s.Controller<RestController>();
                var groupBox = Field<TextBox>(view, "_edDates");
                // A row far down the list: the grid scrolls to it.
                view.List.CurrentRowIndex = rest.ListSource.Count - 1;
                Application.DoEvents();

                // The group is chosen through the Tag of the _edDates box, which Refresh then
                // uses.
                groupBox.Tag = new ProductGroupDto { Id = DrinksGroupId, Name = "Напитки" };
                rest.Refresh();
                Application.DoEvents();
                Assert.Empty(rest.ListSource);

                groupBox.Tag = new ProductGroupDto { Id = DairyGroupId, Name = "Молочные" };
                rest.Refresh();
                Application.DoEvents();
                // RestSource is waited for, since it may still be empty when Refresh returns.
                Ui.WaitFor(() => rest.RestSource.Count > 0);

                // Back on the full group, the current row is milk, and its single RestDto holds a
                // count of 46.
                Assert.Equal(TestDatabase.MilkId, ((ProdRestDto)rest.ListSource.Current).ProdId);
                Assert.Equal(46m, rest.RestSource.Cast<RestDto>().Single().RestCount);
            }
        }
    }
}
