using System;
using System.ComponentModel;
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
    /// <summary>
    /// The document jobs through the program's own commands, forms and controllers; each saved
    /// document is read back from the database.
    /// </summary>
    public class DocumentTests
    {
        /// <summary>Taps the product's row in the pick and types the count on the keypad.</summary>
        private static void Pick(Form form, int prodId, string count)
        {
            var podbor = Field<PodborController>(form, "_controller");
            var details = Field<DocDetails>(form, "_docDetails");
            var rows = podbor.ListSource.Cast<ProdRestDto>().ToList();
            details.ProdList.CurrentRowIndex = rows.FindIndex(p => p.ProdId == prodId);
            details.ProdCount.Text = string.Empty;
            Type(details.ProdCount, count);
        }

        private static DocDto Listed(DocumentSession s, DocType type, string number)
        {
            DocController list = type == DocType.Request ? (DocController)s.Controller<RequestController>() : s.Controller<SaleController>();
            return list.ListSource.Cast<DocDto>().SingleOrDefault(d => d.Number == number);
        }

        private static object[] Line(DocumentSession s, string number, int prodId)
        {
            using (var connection = new System.Data.SqlServerCe.SqlCeConnection(TestDatabase.ConnectionString(s.DbPath)))
            {
                connection.Open();
                var command = new System.Data.SqlServerCe.SqlCeCommand(
                    "select det.cnt, det.un, det.qty, det.price from ord_det det join ord_hd d on d.id = det.ord_id where d.num = @num and det.prod_id = @p", connection);
                command.Parameters.AddWithValue("@num", number);
                command.Parameters.AddWithValue("@p", prodId);
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    return new object[] { reader.GetDecimal(0), reader.GetInt16(1), reader.GetInt32(2), reader.GetDecimal(3) };
                }
            }
        }

        [Fact]
        public void NewRequestIsSavedWithItsLinesAndListedWithItsTotal()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Commands.CreateNewRequest(TestDatabase.CustomerId), form =>
                {
                    Field<Button>(form, "_btnGoods2").PerformClick();
                    Pick(form, TestDatabase.MilkId, "4");
                    Menu(form, "ОК");
                });

                // The customer's cash price, less the customer's 5 %.
                Assert.Equal(new object[] { 4m, (short)1, 1, 12.50m }, Line(s, "42", TestDatabase.MilkId));
                Assert.Equal(TestDatabase.CustomerId, s.Scalar("select cust_id from ord_hd where num = '42'"));
                Assert.Equal(47.50m, Listed(s, DocType.Request, "42").Total);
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

                Dialogs(() => s.Commands.CreateNewDocByCurr(request), form => Menu(form, "ОК"));

                Assert.Equal(new object[] { 3m, (short)1, 1, 12.50m }, Line(s, "42", TestDatabase.MilkId));
                Assert.Equal(new object[] { 2m, (short)2, 10, 1.50m }, Line(s, "42", TestDatabase.BreadId));
                Assert.Equal(new object[] { 3m, (short)1, 1, 12.00m }, Line(s, "41", TestDatabase.MilkId));
                Assert.Equal(TestDatabase.RequestId, s.Scalar("select parent_id from ord_hd where num = '42'"));
                // Logged as a new request (10), not as an edit of the request first opened (11).
                Assert.Equal((short)10, s.Scalar("select type from svc_gps"));
            }
        }
    }
}
