/*
 * Runs DbHelper against a seeded test database at the path AppSession itself computes, so path
 * handling is covered as well as queries. Open builds the session, puts a fresh database in place,
 * ties the helper back into the session and requires Init to show no message box.
 * ClosedMessageBoxes closes every modal dialog while an action runs and counts them. Tests use
 * that count to assert whether an error was reported. The tests cover list totals and date groups,
 * count-range prices, a save and read-back, refusal of a missing file, rolled-back failed saves,
 * and where log lines go.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.DB;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// DbHelper as the program uses it, on a small database in the program's own database path.
    /// </summary>
    public class DbHelperTests
    {
        private AppSession _session;
        private string _dbPath;

        /// <summary>The session and DbHelper as AppSession.Init joins them, on a fresh database.</summary>
        private DbHelper Open(bool withDatabase = true)
        {
            // Settings and the helper are set on the session through reflection; the helper is
            // given the session that already holds its settings.
            _session = new AppSession(null);
            SetProperty(_session, "AppSettings", new AppSettings());
            // The old file is deleted first, so a database left by an earlier test never leaks
            // into this one. With withDatabase false, no file exists when Init runs.
            _dbPath = _session.DatabaseFilePath;
            File.Delete(_dbPath);
            if (withDatabase)
            {
                TestDatabase.Create(_dbPath);
            }
            // The helper is set back on the session after construction, so code that reaches
            // DbHelper through the session finds this same instance.
            var helper = new DbHelper(_session);
            SetProperty(_session, "DbHelper", helper);
            // A clean Init must show no dialog; a count above zero means it reported an error.
            Assert.Equal(0, ClosedMessageBoxes(helper.Init));
            return helper;
        }

        private static void SetProperty(object target, string name, object value)
        {
            // Only public properties are found by this lookup; a wrong name yields null and fails
            // with a NullReferenceException.
            target.GetType().GetProperty(name).SetValue(target, value, null);
        }

        /// <summary>Runs action and closes every message box it shows; returns how many.</summary>
        private static int ClosedMessageBoxes(Action action)
        {
            var count = 0;
            // A Windows Forms timer ticks on the UI thread's message loop, and a modal dialog runs
            // its own loop. So the tick fires while the dialog blocks action, and every 50 ms it
            // closes whatever modal forms are open. Disposing the timer stops it once action
            // returns.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // The list is copied before closing, because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        count++;
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return count;
        }

        [Fact]
        public void RequestListTotalsComeFromDecimalSums()
        {
            var helper = Open();
            var source = new BindingSource { DataSource = typeof(DocDto) };
            Assert.Equal(0, ClosedMessageBoxes(() => helper.FillDocs(DocType.Request, source)));
            var doc = (DocDto)source[0];
            // 3 x 12.50 x 1 + 2 x 1.25 x 10
            Assert.Equal(62.5m, doc.Total);
            Assert.Equal("Иванов", doc.CustomerName);
        }

        [Fact]
        public void RequestDateListHoldsEachDocumentDay()
        {
            var helper = Open();
            var source = new BindingSource { DataSource = typeof(DatesDto) };
            Assert.Equal(0, ClosedMessageBoxes(() => helper.FillDocDates(DocType.Request, source)));
            // Two entries are expected, and the document day is at index 1.
            Assert.Equal(2, source.Count);
            var day = (DatesDto)source[1];
            Assert.Equal(TestDatabase.RequestDate.Date, day.Date);
            Assert.Equal(DatesType.ByDate, day.DateType);
        }

        [Fact]
        public void CountRangePriceIsTheHighestBoundNotAboveTheCount()
        {
            var helper = Open();
            decimal? price = null;
            int? priceId = null;
            // The count of 15 sits between the bounds 10 and 100.
            Assert.Equal(0, ClosedMessageBoxes(() => helper.GetPriceByCount(15m, TestDatabase.MilkId, PayType.Nal, out price, out priceId)));
            // bounds 1, 10 and 100: compared as numbers, 10 is the one
            Assert.Equal(9.00m, price);
            // 1 and 10 are not above 15 and 100 is, so the bound is 10. Compared as text, "100"
            // would sort below "15" and be taken instead.
            Assert.Equal(3, priceId);
        }

        [Fact]
        public void SavedRequestReadsBack()
        {
            var helper = Open();
            // NewDoc draws the next request number; with REQUEST_NUM seeded at 41 it is "42",
            // which the asserts below expect in the header and in conf.
            var doc = helper.NewDoc(DocType.Request);
            doc.CustomerId = TestDatabase.CustomerId;
            var products = new BindingSource();
            helper.FillProd(products);
            // The milk row edited here belongs to the list the helper filled, and SetDoc saves the
            // lines from that list.
            var milk = products.Cast<ProdRestDto>().Single(p => p.ProdId == TestDatabase.MilkId);
            milk.DocDetailId = Guid.NewGuid();
            milk.DocCount = 4m;
            milk.DocQuantity = 1;
            milk.DocPrice = 12.50m;

            var saved = false;
            Assert.Equal(0, ClosedMessageBoxes(() => saved = helper.SetDoc(doc)));
            Assert.True(saved);

            // ClearDetails runs between the save and the read, so the count checked after
            // FillDocDetails comes from the reload.
            helper.ClearDetails();
            var read = helper.GetDoc(doc.Id);
            Assert.Equal("42", read.Number);
            Assert.Equal(TestDatabase.CustomerId, read.CustomerId);
            Assert.Equal(DocState.New, read.State);
            helper.FillDocDetails(doc.Id, false);
            Assert.Equal(4m, milk.DocCount);
            Assert.Equal(milk.DocDetailId, (Guid?)TestDatabase.Scalar(_dbPath, "select id from ord_det where ord_id = @id", "@id", doc.Id));
            // A successful save also stores the used number in conf.
            Assert.Equal("42", helper.GetConfValue("USER", "REQUEST_NUM"));
        }

        [Fact]
        public void MissingDatabaseFileIsRefusedNotCreated()
        {
            var helper = Open(withDatabase: false);
            Assert.False(helper.IsDatabaseValid);
            Assert.False(File.Exists(_dbPath));
        }

        [Fact]
        public void FailedSavesReportFalse()
        {
            var helper = Open();
            // Dropping these tables makes each of the three saves fail inside the database.
            TestDatabase.Execute(_dbPath, "drop table ord_det");
            TestDatabase.Execute(_dbPath, "drop table pay_hd");
            TestDatabase.Execute(_dbPath, "drop table coupure_det");
            var doc = helper.NewDoc(DocType.Request);
            doc.CustomerId = TestDatabase.CustomerId;
            var payment = helper.NewPayment();
            payment.CustomerId = TestDatabase.CustomerId;
            payment.Summa = 10m;
            var details = new BindingSource { DataSource = typeof(CoupureDetailDto) };
            var coupure = helper.NewCoupure(details);

            var saved = new bool[3];
            Action saveAll = () => saved = new[] { helper.SetDoc(doc), helper.SetPayment(payment), helper.SetCoupure(coupure, details) };
            // Each failed save shows exactly one error dialog, and each save returns false.
            Assert.Equal(3, ClosedMessageBoxes(saveAll));
            Assert.Equal(new[] { false, false, false }, saved);
            // the rollback took the header and the number with it
            Assert.Null(helper.GetDoc(doc.Id));
            Assert.Equal("41", helper.GetConfValue("USER", "REQUEST_NUM"));

            // a database that cannot be opened: the first open fails with a message, later ones
            // are refused
            File.Delete(_dbPath);
            // With the file gone, the three saves together show one dialog, not three.
            Assert.Equal(1, ClosedMessageBoxes(saveAll));
            Assert.Equal(new[] { false, false, false }, saved);
        }

        [Fact]
        public void LogLinesGoToSvcLogElseToTheLogFile()
        {
            var helper = Open();
            var logFile = Path.Combine(Path.Combine(_session.AppPath, "Exceptions"), "exceptions.log");
            File.Delete(logFile);

            // While svc_log exists, the line goes into the table and no log file is created.
            helper.WriteLog("(SetDoc) ошибка; подробности", "1");
            Assert.Equal("(SetDoc) ошибка; подробности", TestDatabase.Scalar(_dbPath, "select msg from svc_log where type_id = @type", "@type", "1"));
            Assert.False(File.Exists(logFile));

            TestDatabase.Execute(_dbPath, "drop table svc_log");
            helper.WriteLog("нет таблицы", "5");
            // Without the table, the line is appended to the file with its type between
            // semicolons.
            Assert.Contains(";5;", File.ReadAllText(logFile));
            File.Delete(logFile);
        }
    }
}
