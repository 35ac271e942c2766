/*
 * Drives a WinForms TextBox and DataGrid by sending window messages through
 * WndApiHelper.SendMessage, then checks the resulting control state; each form is shown first so
 * the controls have handles.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Common.Classes;
using Xunit;

namespace NorviTor.Tests
{
    public class WndApiHelperTests
    {
        public class Row
        {
            public string Name { get; set; }
        }

        [Fact]
        public void KeyboardCharactersAreTypedIntoTheTextBoxAtTheCaret()
        {
            using (var form = new Form())
            {
                var box = new TextBox();
                form.Controls.Add(box);
                form.Show();
                box.Text = "Ива";
                // The caret goes after the third character, the end of the text, so typed
                // characters are appended.
                box.SelectionStart = 3;
                // Counting starts after the text is set: 'н' gives "Иван", 'x' gives "Иванx", and
                // the backspace removes 'x', making three changes.
                int changes = 0;
                box.TextChanged += (s, e) => changes++;

                WndApiHelper.SendMessage(box.Handle, WndMessages.WM_CHAR, new IntPtr('н'), IntPtr.Zero);
                WndApiHelper.SendMessage(box.Handle, WndMessages.WM_CHAR, new IntPtr('x'), IntPtr.Zero);
                // The keyboard's backspace key sends '\b'.
                WndApiHelper.SendMessage(box.Handle, 0x102, new IntPtr('\b'), IntPtr.Zero);

                Assert.Equal("Иван", box.Text);
                Assert.Equal(3, changes);
            }
        }

        [Fact]
        public void UpDownScrollerMovesTheGridsCurrentRow()
        {
            using (var form = new Form())
            {
                var grid = new DataGrid { Height = 200 };
                form.Controls.Add(grid);
                form.Show();
                grid.DataSource = new BindingList<Row> { new Row { Name = "a" }, new Row { Name = "b" }, new Row { Name = "c" } };
                // Processes pending messages so the bound rows exist and row 0 is current; two
                // Downs then reach index 2.
                Application.DoEvents();

                WndApiHelper.SendMessage(grid.Handle, WndMessages.WM_KEYDOWN, new IntPtr((int)Keys.Down), IntPtr.Zero);
                WndApiHelper.SendMessage(grid.Handle, WndMessages.WM_KEYDOWN, new IntPtr((int)Keys.Down), IntPtr.Zero);
                Assert.Equal(2, grid.CurrentRowIndex);

                // Up from row 2 should give index 1.
                WndApiHelper.SendMessage(grid.Handle, 256u, new IntPtr((int)Keys.Up), IntPtr.Zero);
                Assert.Equal(1, grid.CurrentRowIndex);
            }
        }
    }
}
