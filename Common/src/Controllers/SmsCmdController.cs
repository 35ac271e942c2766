/*
 * Watches incoming SMS and runs commands sent from configured phone numbers. Each text message's
 * sender is checked against the allowed-number list from the ADMIN configuration. Its body is then
 * split into tokens, and each token that matches a configured command is executed. Unmatched
 * tokens and unsupported commands are answered with a report SMS to the sender when replies are
 * enabled in configuration. Only SYNC does any work, starting synchronization now or after six
 * minutes as the user chooses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Classes;
using Microsoft.WindowsMobile.PocketOutlook.MessageInterception;
using Microsoft.WindowsMobile.PocketOutlook;
using System.Windows.Forms;

namespace Common.Controllers
{
    public class SmsCmdController : IDisposable
    {
        /// <summary>
        /// Splits the body and all three configuration lists; "sync;foo" gives the tokens "sync"
        /// and "foo".
        /// </summary>
        private static readonly char[] Separators = new char[] { ',', '_', ';' };

        private AppSession AppSession
        {
            get;
            set;
        }

        private MessageInterceptor MessageInterceptor
        {
            get;
            set;
        }

        public SmsCmdController(AppSession appSession)
        {
            AppSession = appSession;
            // Notify leaves every SMS in the inbox: the interceptor has no condition, so deleting
            // would also take the user's ordinary messages.
            MessageInterceptor = new MessageInterceptor(InterceptionAction.Notify, false);
            MessageInterceptor.MessageReceived += MessageInterceptor_MessageReceived;
        }

        void MessageInterceptor_MessageReceived(object sender, MessageInterceptorEventArgs e)
        {
            SmsMessage message = e.Message as SmsMessage;
            if (message == null)
            {
                return;
            }

            string smsAllowResp = AppSession.DbHelper.GetConfValue("ADMIN", "SmsAllowResp");
            bool allowsSendReportSms = true;
            // Replies are sent only when SmsAllowResp is set and parses to a nonzero integer; an
            // empty value or 0 silences every report.
            if (string.IsNullOrEmpty(smsAllowResp) || int.Parse(smsAllowResp) == 0)
                allowsSendReportSms = false;
            
            List<string> cmds = AppSession.DbHelper.GetConfValue("ADMIN", "SmsCommands").Split(Separators).ToList();
            var senderAddress = message.From.Address;

            // Перехватываем входящие SMS
            string[] smsCmds = message.Body.Trim().Split(Separators);

            // The sender address must equal a configured entry exactly, character for character.
            var isAllowed = AppSession.DbHelper.GetConfValue("ADMIN", "SmsAllowedNumbers").Split(Separators).ToList().Exists(item => item == senderAddress);

            // Messages from any other sender are dropped without a reply, even when replies are
            // enabled.
            if (!isAllowed)
            {
                return;
            }
            
            foreach (var smsCmd in smsCmds)
            {
                // Проверяем формат SMS, выдергиваем команду
                var cmd = cmds.Find(item => item.ToUpper() == smsCmd.ToUpper());

                if (!string.IsNullOrEmpty(cmd))
                {                    
                        // The configured spelling is upper-cased before dispatch, so "sync" in
                        // configuration reaches the SYNC case.
                        ExecuteCmd(cmd.ToUpper(), senderAddress, allowsSendReportSms);
                }
                else
                {
                    if (allowsSendReportSms)
                    {
                        // A token that is no configured command gets an Ignore report.
                        var report = new Report(AppSession, smsCmd, Report.Result.Ignore, senderAddress);
                        report.SendMessage();
                    }
                }
            }
        }

        private void ExecuteCmd(string cmd, string senderAddress, bool allowsSendReportSms)
        {
            // Only SYNC is handled; a configured command with any other name gets an Error report
            // and returns before the Ok report.
            switch (cmd)
            {
                case "SYNC":
                    
                    // Yes, the default button, starts synchronization at once; No schedules it
                    // with a timer.
                    if (DialogResult.No == MessageBox.Show(
                        "Выполнить синх. сейчас? Нет, синх. будет выполнена автоматически через 6 минут. \r\n                            Закончите к этому времени оформление любых документов.",
                        "NorviTor",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button1))
                    {
                        // 360000 ms is the 6 minutes the message promises.
                        var postponeSyncExecution = new Timer { Interval = 360000 };
                        postponeSyncExecution.Tick += PostponeSyncExecution_Tick;
                        postponeSyncExecution.Enabled = true;
                    }
                    else
                        AppSession.GlobalCommands.StartSynchronization();
                    break;
                default:
                    if (allowsSendReportSms)
                    {                        
                        var errorReport = new Report(AppSession, cmd, Report.Result.Error, senderAddress);
                        errorReport.SendMessage();
                    }
                    return;
            }

            // The Ok report goes out for both choices, so with a postponed sync it is sent before
            // synchronization has run.
            if (allowsSendReportSms)
            {              
                var report = new Report(AppSession, cmd, Report.Result.Ok, senderAddress);
                report.SendMessage();
            }
        }

        /// <summary>
        /// One-shot: the timer is stopped, unhooked and disposed before synchronization starts, so
        /// it cannot fire again.
        /// </summary>
        private void PostponeSyncExecution_Tick(object sender, EventArgs e)
        {
            var timer = sender as Timer;
            if (timer != null)
            {
                timer.Enabled = false;
                timer.Tick -= PostponeSyncExecution_Tick;
                timer.Dispose();
            }
            AppSession.GlobalCommands.StartSynchronization();
        }

        private class Report
        {
            public enum Result
            {
                Ok = 0,
                Error = 1,
                Ignore = 2
            }

            private readonly DateTime _dateTimeOfExecution;
            private readonly string _agentCode;
            private readonly string _cmd;
            private readonly Result _executionResult;
            /// <summary>
            /// Static, so each new Report overwrites the address for all instances; SendMessage is
            /// called right after construction here, so it uses the address just set.
            /// </summary>
            private static string _senderAddress;         
            private readonly AppSession _appSession;
            
            public Report(AppSession appSession, string cmd, Result result, string senderAddress)
            {
                _appSession = appSession;
                _dateTimeOfExecution = DateTime.Now;
                _agentCode = _appSession.AppSettings.UserName;
                _cmd = cmd;
                _executionResult = result;
                _senderAddress = senderAddress;
            }

            public override string ToString()
            {
                // Reply text holds the agent code, execution time, command and result name, e.g.
                // "(A1), <time>, (SYNC), (Ok)".
                return String.Format("({0}), {1}, ({2}), ({3})", _agentCode, _dateTimeOfExecution, _cmd, _executionResult);
            }

            public void SendMessage()
            {
                // Отправляем ответ 
                SmsMessage msg = new SmsMessage(_senderAddress, ToString());
                msg.Send();
            }
        }

        public void Dispose()
        {
            // The null check makes repeated Dispose calls harmless.
            if (MessageInterceptor == null)
            {
                return;
            }
            MessageInterceptor.MessageReceived -= MessageInterceptor_MessageReceived;
            MessageInterceptor.Dispose();
            MessageInterceptor = null;
        }
    }
}
