// Stands in for Microsoft.WindowsMobile.PocketOutlook (Windows Mobile messaging). There is no
// phone here: Send() only records the message in SmsMessage.Sent.
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Recipient
    {
        public Recipient(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }
    }

    public abstract class Message
    {
        public Recipient From { get; internal set; }
        public string Body { get; set; }
    }

    public class SmsMessage : Message
    {
        /// <summary>Test hook: every message Send() was called on, oldest first (lock it to read while the program runs).</summary>
        public static readonly List<SmsMessage> Sent = new List<SmsMessage>();

        public SmsMessage(string to, string body)
        {
            To = new Recipient(to);
            Body = body;
        }

        public Recipient To { get; private set; }

        public void Send()
        {
            lock (Sent) Sent.Add(this);
        }
    }
}
