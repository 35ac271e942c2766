/*
 * Drives the payment and cash count forms from their lists and commands, then checks the rows by
 * querying the test database. Each test opens its own DocumentSession, and some pass it a seeding
 * step that adds rows first. The forms are worked inside Dialogs callbacks, through the form's
 * private fields, the keypad and the soft-key menu. The refused-amount tests enter a value over
 * the limit, then enter one the form accepts. The message is answered OK, so the form stays open
 * for the second amount.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Common.Controllers;
using Common.DB;
using NorviTor.Controls;
using Xunit;
using static NorviTor.Tests.DocumentSession;

namespace NorviTor.Tests
{
    /// <summary>
    /// Payments and the cash count through their lists, commands and forms, read back from the
    /// database; and the payment's checks against what is left to pay.
    /// </summary>
    public class PaymentTests
    {
        /// <summary>
        /// Fixed ids let the tests find the seeded payments again, both in the controller's list
        /// and in pay_hd.
        /// </summary>
        private static readonly Guid FirstOrderPaymentId = new Guid("66666666-0000-0000-0000-000000000001");
        private static readonly Guid SecondOrderPaymentId = new Guid("66666666-0000-0000-0000-000000000002");

        /// <summary>Two payments of today on request 41 (total 61): 40 and 20.</summary>
        private static void OrderPayments(DocumentSession s)
        {
            // Each entry is id, number and amount. The 40 and 20 here add up to 60 of the
            // request's total of 61.
            foreach (var payment in new[] { new object[] { FirstOrderPaymentId, "2", 40m }, new object[] { SecondOrderPaymentId, "3", 20m } })
            {
                // The payment time is ten minutes before now, so both rows are dated today.
                s.Execute("insert into pay_hd (id, dt_pay, num, type_id, firm_id, ord_id, cust_id, amount, curr_id, course, state) values (@id, @dt, @num, 0, 1, @ord, @c, @sum, 1, 1, 0)",
                    "@id", payment[0], "@dt", DateTime.Now.AddMinutes(-10), "@num", payment[1], "@ord", TestDatabase.RequestId, "@c", TestDatabase.CustomerId, "@sum", payment[2]);
            }
        }

        /// <summary>Types the amount on the keypad into the amount box.</summary>
        private static void Amount(Form form, string amount)
        {
            var box = Field<TextBox>(form, "_edSumma");
            box.Focus();
            // Clearing the box first means the amount is replaced rather than appended to the
            // value the form loaded.
            box.Text = string.Empty;
            Type(box, amount);
        }

        private static PaymentDto Listed(DocumentSession s, Guid id)
        {
            // Single throws if the payment is missing from the list or appears twice, so a listing
            // error fails here rather than later.
            return s.Controller<PaymentController>().ListSource.Cast<PaymentDto>().Single(p => p.Id == id);
        }

        [Fact]
        public void NewPaymentFromTheListIsSavedForTheChosenCustomer()
        {
            using (var s = new DocumentSession())
            {
                // The customer search button hands the choice to ChooseCustomer, which picks the
                // other customer before 100 is typed and confirmed.
                Dialogs(() => s.Controller<PaymentController>().Add_Click(null, EventArgs.Empty), form =>
                {
                    Field<Button>(form, "_btnCustomerSearch").PerformClick();
                    Amount(form, "100");
                    Menu(form, "ОК");
                }, ChooseCustomer(TestDatabase.OtherCustomerId));

                // Reading the row back by OtherCustomerId shows that the chosen customer was
                // stored, not the one the form started with.
                Assert.Equal(100m, s.Scalar("select amount from pay_hd where cust_id = @c", "@c", TestDatabase.OtherCustomerId));
            }
        }

        [Fact]
        public void PaymentOfADebtIsRefusedAboveWhatIsLeftOfIt()
        {
            using (var s = new DocumentSession())
            {
                // 500 owed, 120.25 paid: 379.75 left.
                var debt = s.Session.DbHelper.GetDebet(TestDatabase.DebetId);
                // 400 is over 379.75, so it is refused. 300 fits, and the form saves it after the
                // message is answered.
                Dialogs(() => s.Commands.CreateNewPayment(debt), form =>
                {
                    Amount(form, "400");
                    Menu(form, "ОК");
                    Amount(form, "300");
                    Menu(form, "ОК");
                }, Answer("больше необходимой (379.75)", DialogResult.OK));

                // The seeded 120.25 payment on this debt is excluded, so only the newly saved row
                // is read.
                Assert.Equal(300m, s.Scalar("select amount from pay_hd where deb_id = @d and id <> @id", "@d", TestDatabase.DebetId, "@id", TestDatabase.PaymentId));
            }
        }

        [Fact]
        public void PaymentOfARequestIsRefusedAboveItsTotal()
        {
            using (var s = new DocumentSession())
            {
                // The request is taken as the list holds it, a DocDto, and passed to the command
                // in that form.
                var request = s.Controller<RequestController>().ListSource.Cast<DocDto>().Single(d => d.Id == TestDatabase.RequestId);
                Dialogs(() => s.Commands.CreateNewPayment(request), form =>
                {
                    // 70 is over the total of 61 and is refused. 61 itself is accepted, so an
                    // amount equal to what is left is allowed.
                    Amount(form, "70");
                    Menu(form, "ОК");
                    Amount(form, "61");
                    Menu(form, "ОК");
                }, Answer("больше необходимой (61.00)", DialogResult.OK));

                Assert.Equal(61m, s.Scalar("select amount from pay_hd where ord_id = @o", "@o", TestDatabase.RequestId));
            }
        }

        [Fact]
        public void EditedPaymentOfARequestCountsItsOtherPayments()
        {
            // OrderPayments seeds the two payments of 40 and 20 before the session opens.
            using (var s = new DocumentSession(OrderPayments))
            {
                // 61 less the other payment of 40 leaves 21 for this one.
                Dialogs(() => s.Commands.ShowEditPaymentForm(Listed(s, SecondOrderPaymentId)), form =>
                {
                    // 30 is over the 21 that is left, so it is refused. Cancel then closes the
                    // form without saving.
                    Amount(form, "30");
                    Menu(form, "ОК");
                    Menu(form, "Отменить");
                }, Answer("больше необходимой (21.00)", DialogResult.OK));

                // The stored 20 is unchanged because the form was cancelled after the refusal.
                Assert.Equal(20m, s.Scalar("select amount from pay_hd where id = @id", "@id", SecondOrderPaymentId));
            }
        }

        [Fact]
        public void CancelledPaymentEditLeavesTheListedPaymentAsItWas()
        {
            using (var s = new DocumentSession(OrderPayments))
            {
                // The list's own DTO is kept so the test can see what the form did to that same
                // object.
                var payment = Listed(s, FirstOrderPaymentId);
                Dialogs(() => s.Commands.ShowEditPaymentForm(payment), form =>
                {
                    Amount(form, "35");
                    // Tapping the rate leaves the amount box, which hands 35 to the payment.
                    Field<TextBox>(form, "_edCourse").Focus();
                    // Moving the focus away commits 35 into the listed DTO while the form is still
                    // open.
                    Assert.Equal(35m, payment.Summa);
                    Menu(form, "Отменить");
                });

                // After the cancel, the same DTO holds 40 again, so cancelling undoes the value
                // pushed into it, and the database still has 40.
                Assert.Equal(40m, payment.Summa);
                Assert.Equal(40m, s.Scalar("select amount from pay_hd where id = @id", "@id", FirstOrderPaymentId));
            }
        }

        [Fact]
        public void NewCashCountShowsItsSumAndSavesEachBanknote()
        {
            using (var s = new DocumentSession())
            {
                Dialogs(() => s.Controller<CoupureController>().Add_Click(null, EventArgs.Empty), form =>
                {
                    // The container holds one CoupureNominal row per banknote nominal, each with
                    // its own count box.
                    var rows = Field<Panel>(form, "_pnContainer").Controls.Cast<CoupureNominal>().ToList();
                    // Each pair is nominal and count: 100 × 2 + 50 × 3 = 350, which the caption
                    // must show.
                    foreach (var count in new[] { new[] { 100, 2 }, new[] { 50, 3 } })
                    {
                        var box = rows.Single(r => r.CoupureDetail.Nominal == count[0]).CountTextBox;
                        box.Focus();
                        Type(box, count[1].ToString());
                    }
                    Assert.Equal("(350.00) Купюрник", Field<Label>(form, "_lbCaption").Text);
                    Menu(form, "ОК");
                });

                // The new cash count is the one whose id differs from the seeded CoupureId.
                var id = s.Scalar("select id from coupure_hd where id <> @id", "@id", TestDatabase.CoupureId);
                Assert.Equal(2, s.Scalar("select cnt from coupure_det where doc_id = @id and nom = 100", "@id", id));
                Assert.Equal(3, s.Scalar("select cnt from coupure_det where doc_id = @id and nom = 50", "@id", id));
            }
        }

        [Fact]
        public void CashCountOpenedAgainHasNewRowsAndASentOneKeepsItsRate()
        {
            // The seeding step dates the existing cash count today and sets its state to 1 before
            // the session opens.
            using (var s = new DocumentSession(d => d.Execute("update coupure_hd set dt_doc = @dt, state = 1", "@dt", DateTime.Today)))
            {
                TextBox firstBox = null;
                Dialogs(() => s.Controller<CoupureController>().Add_Click(null, EventArgs.Empty), form =>
                {
                    // The first count box is kept so the test can check, after the cancel, that it
                    // went away with the form.
                    firstBox = Field<Panel>(form, "_pnContainer").Controls.Cast<CoupureNominal>().First().CountTextBox;
                    firstBox.Focus();
                    Menu(form, "Отменить");
                });
                // The cancelled form's rows are disposed, so the next opening must build new ones.
                Assert.True(firstBox.IsDisposed);

                var sent = s.Controller<CoupureController>().ListSource.Cast<CoupureDto>().Single(c => c.Id == TestDatabase.CoupureId);
                Dialogs(() => s.Commands.ShowEditCoupureForm(sent), form =>
                {
                    // The rate box of the seeded count is disabled, yet the form still closes with
                    // OK.
                    Assert.False(Field<TextBox>(form, "_edCourse").Enabled);
                    Menu(form, "ОК");
                });
            }
        }
    }
}
