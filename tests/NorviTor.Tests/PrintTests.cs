/*
 * Builds reports from the test database and checks the HTML written to Reports/report.html. The
 * constructor gives each test a fresh session and database, and copies the report definitions into
 * the session's report folder. It deletes the last report, puts a temporary directory first on
 * PATH with an xdg-open script that writes its argument to a file, and switches to the invariant
 * culture. Messages runs a print call while a timer closes every modal box and collects the texts.
 * OpenedPath reads back what the script was given. Dispose restores PATH and the culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.Print;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// Reports built from the small test database through AppSession.Print, previewed into
    /// Reports/report.html and opened by a stand-in xdg-open that notes what it was given.
    /// </summary>
    public class PrintTests : IDisposable
    {
        private readonly AppSession _session;
        private readonly string _reportFile;
        private readonly string _openedFile;
        private readonly string _oldPath = Environment.GetEnvironmentVariable("PATH");
        private readonly CultureInfo _oldCulture = Thread.CurrentThread.CurrentCulture;

        public PrintTests()
        {
            // Each test gets its own session and test database, so inserts into conf do not carry
            // over.
            _session = CommonTestSession.Create();
            TestDatabase.Create(_session.DatabaseFilePath);
            _session.DbHelper.Init();
            // AdminHelper is set through reflection on the session, over the instance made for the
            // session, so the access check reads this test's conf table.
            typeof(AppSession).GetProperty("AdminHelper").SetValue(_session, new AdminHelper(_session), null);

            // The runner may load Common.dll from a shadow copy: the definitions shipped beside
            // the tests go where the program looks for them.
            var shipped = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PrintTests).Assembly.CodeBase).LocalPath), "Reports", "Base");
            Directory.CreateDirectory(_session.ReportPath);
            foreach (var file in Directory.GetFiles(shipped))
            {
                var target = Path.Combine(_session.ReportPath, Path.GetFileName(file));
                // The comparison skips the copy when source and target are the same file.
                if (Path.GetFullPath(file) != Path.GetFullPath(target))
                    File.Copy(file, target, true);
            }

            _reportFile = Path.Combine(_session.AppPath, "Reports", "report.html");
            // Deleting the last report means the file checks only pass if this test wrote the
            // report.
            File.Delete(_reportFile);
            var bin = Path.Combine(Path.GetTempPath(), "print-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(bin);
            _openedFile = Path.Combine(bin, "opened");
            // The script echoes its first argument into _openedFile, so the test can see which
            // path the program asked to open.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > '" + _openedFile + "'\n");
            // The script must be executable to be found and run through PATH.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            // Putting the directory first means it is found before any other xdg-open on PATH.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + _oldPath);
            // With the invariant culture, amounts print with a point, as the expected report text
            // has them.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", _oldPath);
            Thread.CurrentThread.CurrentCulture = _oldCulture;
        }

        /// <summary>Runs action, closing each message box it shows; returns their texts.</summary>
        private static List<string> Messages(Action action)
        {
            var texts = new List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList takes a copy because closing a form changes Application.OpenForms
                    // while it is being enumerated.
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        // Message boxes are read from the private msgbox_text field when the form
                        // has one. Other modal forms give their title instead.
                        var field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        texts.Add(field != null ? (string)field.GetValue(form) : form.Text);
                        form.Close();
                    }
                };
                // The timer ticks inside the modal loop that the action starts, so boxes are
                // closed while the action is still running.
                timer.Start();
                action();
            }
            return texts;
        }

        private string OpenedPath()
        {
            // The script runs as a separate process, so its file is polled for up to 100 × 50 ms =
            // 5 seconds. Null is returned if it never appears.
            for (int i = 0; i < 100 && !File.Exists(_openedFile); i++)
            {
                Thread.Sleep(50);
            }
            return File.Exists(_openedFile) ? File.ReadAllText(_openedFile).Trim() : null;
        }

        [Fact]
        public void PreviewFromRequestListWritesTheRequestAndOpensIt()
        {
            var controller = new RequestController(_session);
            controller.Init(new TestView());

            Assert.Empty(Messages(() => controller.PrintPreview_Click(null, EventArgs.Empty)));

            var html = File.ReadAllText(_reportFile);
            Assert.Contains("ЗАКАЗ № 41", html);
            Assert.Contains("Клиент: Иванов", html);
            // Each item shows name, quantity, unit and price on one line, with a fixed-width sum
            // at the end.
            Assert.Contains("Молоко\n      3 шт  x   12.50 =    37.50\n", html);
            Assert.Contains("Хлеб\n      2 ящ  x    1.25 =    25.00\n", html);
            // The total 62.50 is the two line sums added: 37.50 + 25.00.
            Assert.Contains("Итого:                     62.50", html);
            Assert.Equal(Path.GetFullPath(_reportFile), OpenedPath());
        }

        [Theory]
        [InlineData("SaleReport", "НАКЛАДНАЯ (ПРОДАЖА) № 41|=    37.50|=    25.00|Итого:                     62.50")]
        [InlineData("GoodsBackReport", "ВОЗВРАТ ТОВАРА № 41|=    37.50|=    25.00|Итого:                     62.50")]
        [InlineData("StorCheckReport", "СТОР-ЧЕК (ОСТАТКИ У КЛИЕНТА) № 41|=    37.50|=    25.00|Итого:                     62.50")]
        [InlineData("CoupureReport", "Валюта: грн|     100       2             200|      50       3             150|Итого:                       350")]
        [InlineData("WorkProtocol", "за 04.03.2024|Агент: Тестовый агент|09:30 Заказ № 41|  Сумма:                   62.50|Документов: 1|  Сумма:                  120.25|Итого оплат:              120.25")]
        [InlineData("RestReport", "Склад: Склад|Молоко\nM1                      50 шт|Хлеб\nH1                      30 шт|Позиций: 2")]
        public void EachReportShowsItsLinesAndTotal(string report, string expected)
        {
            Dictionary<string, object> prms = null;
            // WorkProtocol takes the request date, RestReport takes no parameters (null), and the
            // others take a document id, with the cash count's id for CoupureReport.
            if (report == "WorkProtocol")
                prms = new Dictionary<string, object> { { "@dt", TestDatabase.RequestDate.Date } };
            else if (report != "RestReport")
                prms = new Dictionary<string, object> { { "@doc_id", report == "CoupureReport" ? TestDatabase.CoupureId : TestDatabase.RequestId } };

            Assert.Empty(Messages(() => _session.Print(report, prms, ReportDestination.Browser)));

            var html = File.ReadAllText(_reportFile);
            // The expected text is split on '|', and each piece must appear somewhere in the
            // report.
            foreach (var line in expected.Split('|'))
            {
                Assert.Contains(line, html);
            }
        }

        [Fact]
        public void ReportDeniedInConfIsRefused()
        {
            // A conf row in section ADMIN with OrderReport set to '0' makes the preview answer
            // with AdminHelper.AccessDenied.
            TestDatabase.Execute(_session.DatabaseFilePath, "insert into conf (sect, name, value) values ('ADMIN', 'OrderReport', '0')");
            var controller = new RequestController(_session);
            controller.Init(new TestView());

            Assert.Equal(new[] { AdminHelper.AccessDenied }, Messages(() => controller.PrintPreview_Click(null, EventArgs.Empty)));
            // No report file is written, and the constructor has already removed any earlier one.
            Assert.False(File.Exists(_reportFile));
        }

        [Fact]
        public void PrintWithoutBluetoothRadioSaysSo()
        {
            var prms = new Dictionary<string, object> { { "@doc_id", TestDatabase.RequestId } };

            // Printing to the printer gives exactly one message, and that message mentions
            // Bluetooth.
            var messages = Messages(() => _session.Print("OrderReport", prms, ReportDestination.Printer));

            Assert.Equal(1, messages.Count);
            Assert.Contains("Bluetooth", messages[0]);
        }
    }
}
