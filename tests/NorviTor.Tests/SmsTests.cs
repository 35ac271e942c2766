/*
 * Drives the agent1 device program through SMS commands passed to MessageInterceptor.Deliver and
 * checks the replies that land in SmsMessage.Sent. The constructor first runs a sync through
 * DeviceProgram.Drive, so the database is valid and the allowed number and command list are in
 * place. It then records how many messages were already sent, and Replies returns only the ones
 * after that mark. Reply builds the expected body with a {date} placeholder, and WithoutDate puts
 * the same placeholder into a real body so the two can be compared. A price written to the server
 * database and read back from the local one shows whether a sync really ran.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.PocketOutlook.MessageInterception;
using Mono.Data.Sqlite;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// Commands by SMS to the program of agent1, whose settings come from the office server
    /// stand-in by a first sync: replies on, the command list "SYNC" and one allowed number.
    /// </summary>
    public class SmsTests : IDisposable
    {
        private const string Allowed = "+380501112233";
        /// <summary>
        /// The text must match the dialog exactly, line break and leading spaces included, because
        /// the test compares dialog texts with Assert.Equal.
        /// </summary>
        private const string SyncPrompt = "Выполнить синх. сейчас? Нет, синх. будет выполнена автоматически через 6 минут. \r\n                            Закончите к этому времени оформление любых документов.";

        private readonly DeviceProgram _program = new DeviceProgram("agent1");
        /// <summary>
        /// SmsMessage.Sent is static and outlives each program, so earlier messages are skipped by
        /// this count.
        /// </summary>
        private readonly int _sentBefore;

        public SmsTests()
        {
            // Drive returns the texts of the dialogs shown while the action ran; an empty result
            // means the first sync asked nothing.
            Assert.Empty(DeviceProgram.Drive(_program.Commands.StartSynchronization, f => { }));
            Assert.True(_program.Session.IsDatabaseValid);
            // Taken under the same lock that Replies uses on SmsMessage.Sent.
            lock (SmsMessage.Sent) _sentBefore = SmsMessage.Sent.Count;
        }

        public void Dispose()
        {
            _program.Dispose();
        }

        private SmsMessage[] Replies()
        {
            lock (SmsMessage.Sent) return SmsMessage.Sent.Skip(_sentBefore).ToArray();
        }

        private string Reply(string command, string result)
        {
            // The expected body has the form "(name), {date}, (SYNC), (Ok)", where name is the
            // user name from the settings.
            return string.Format("({0}), ", _program.Session.AppSettings.UserName) + "{date}" + string.Format(", ({0}), ({1})", command, result);
        }

        private static string WithoutDate(string body)
        {
            // A well-formed reply splits on ", " into four parts, and the second part (the date)
            // is replaced; any other count returns the body unchanged, so it won't equal the
            // expected text.
            var parts = body.Split(new[] { ", " }, StringSplitOptions.None);
            return parts.Length == 4 ? string.Join(", ", parts[0], "{date}", parts[2], parts[3]) : body;
        }

        private decimal ServerPriceChangeSeenLocally()
        {
            using (var conn = new System.Data.SqlServerCe.SqlCeConnection(_program.Session.ConnectionString))
            {
                conn.Open();
                // Reads the local copy of the row that ChangePriceOnServer edits; 41.5 here means
                // a sync pulled the change.
                return Convert.ToDecimal(new System.Data.SqlServerCe.SqlCeCommand("select price_n from prod_price where id = 1", conn).ExecuteScalar());
            }
        }

        private void ChangePriceOnServer()
        {
            using (var conn = new SqliteConnection("Data Source=" + _program.ServerData))
            {
                conn.Open();
                // 41.5 is the marker value the tests look for on the device.
                new SqliteCommand("update prod_price set price_n = 41.5 where id = 1", conn).ExecuteNonQuery();
            }
        }

        [Fact]
        public void SyncFromAnAllowedNumberSyncsWithTheServerAndRepliesOk()
        {
            ChangePriceOnServer();
            // Removing the ephemeris file lets the test see that the sync fetched it again.
            File.Delete(_program.EphemerisPath);

            // DialogResult.Yes answers the sync prompt, so the sync runs at once.
            var texts = DeviceProgram.Drive(() => MessageInterceptor.Deliver(Allowed, "SYNC"), f => { }, DialogResult.Yes);

            Assert.Equal(new[] { SyncPrompt }, texts);
            Assert.Equal(41.5m, ServerPriceChangeSeenLocally());
            // after a sync the GPS assistance data is fetched again
            Assert.True(File.Exists(_program.EphemerisPath));
            var reply = Assert.Single(Replies());
            Assert.Equal(Allowed, reply.To.Address);
            Assert.Equal(Reply("SYNC", "Ok"), WithoutDate(reply.Body));
        }

        [Fact]
        public void AnSmsFromAnotherNumberIsIgnored()
        {
            ChangePriceOnServer();

            // The same command from a number that is not the allowed one.
            var texts = DeviceProgram.Drive(() => MessageInterceptor.Deliver("+380679998877", "SYNC"), f => { }, DialogResult.Yes);

            Assert.Empty(texts);
            // The local price is unchanged, so no sync ran.
            Assert.NotEqual(41.5m, ServerPriceChangeSeenLocally());
            Assert.Empty(Replies());
        }

        [Fact]
        public void AWordNotInTheCommandListIsAnsweredIgnoreWithThatWord()
        {
            // No dialog answer is given, since no prompt is expected for an unlisted word.
            var texts = DeviceProgram.Drive(() => MessageInterceptor.Deliver(Allowed, "WIPE"), f => { });

            Assert.Empty(texts);
            var reply = Assert.Single(Replies());
            Assert.Equal(Reply("WIPE", "Ignore"), WithoutDate(reply.Body));
        }

        [Fact]
        public void AListedCommandTheProgramDoesNotKnowIsAnsweredError()
        {
            using (var conn = new System.Data.SqlServerCe.SqlCeConnection(_program.Session.ConnectionString))
            {
                conn.Open();
                // Puts WIPE on the command list, so the word passes the list check but the program
                // has no action for it.
                new System.Data.SqlServerCe.SqlCeCommand("update conf set value = 'SYNC;WIPE' where sect = 'ADMIN' and name = 'SmsCommands'", conn).ExecuteNonQuery();
            }

            // Sent in lower case; the expected reply echoes "WIPE", so the command is matched
            // without regard to case and echoed in upper case.
            var texts = DeviceProgram.Drive(() => MessageInterceptor.Deliver(Allowed, "wipe"), f => { });

            Assert.Empty(texts);
            var reply = Assert.Single(Replies());
            Assert.Equal(Reply("WIPE", "Error"), WithoutDate(reply.Body));
        }
    }
}
