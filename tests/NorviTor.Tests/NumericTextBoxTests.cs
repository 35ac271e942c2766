/*
 * Shows a decimal NumericTextBox on a form and posts each character of "1a,5.ж" to it as WM_CHAR.
 * Only the digits and the comma get through, giving "1,5": both letters are dropped, and so is the
 * point that follows the comma.
 */
using System;
using System.Windows.Forms;
using Common.Classes;
using NorviTor.Controls;
using Xunit;

namespace NorviTor.Tests
{
    public class NumericTextBoxTests
    {
        [Fact]
        public void CountBoxTakesDigitsAndOneSeparatorButNoLetters()
        {
            using (var form = new Form())
            {
                var box = new NumericTextBox { NumericValueType = NumericValueTypes.Decimal };
                form.Controls.Add(box);
                form.Show();

                foreach (char c in "1a,5.ж")
                {
                    WndApiHelper.SendMessage(box.Handle, WndMessages.WM_CHAR, new IntPtr(c), IntPtr.Zero);
                }

                Assert.Equal("1,5", box.Text);
            }
        }
    }
}
