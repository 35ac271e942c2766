using System.Windows.Forms;
using NorviTor.Forms;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// A cached dialog's grid stays bound to its controller's list after the dialog has closed.
    /// </summary>
    public class GridRebindTests
    {
        [Fact]
        public void ACustomerSearchOnceUsedLetsTheNextDataReloadThrough()
        {
            using (var ui = new UiSession(withDatabase: true))
            {
                Ui.WhenShown<SearchCustomerForm>(f =>
                {
                    Ui.Find<DataGrid>(f, "_grList").CurrentRowIndex = 1;
                    Ui.Press(f, "Отменить");
                });
                Assert.Null(ui.Commands.ShowSearchCustomer());

                // What a finished sync does: every controller reloads its list.
                ui.Session.DbHelper.ReinitData();
            }
        }
    }
}
