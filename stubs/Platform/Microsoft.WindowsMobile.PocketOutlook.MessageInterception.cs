// Stands in for Microsoft.WindowsMobile.PocketOutlook.MessageInterception (incoming SMS
// interception on Windows Mobile). No SMS arrives here except through MessageInterceptor.Deliver.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.PocketOutlook.MessageInterception
{
    public enum InterceptionAction
    {
        Notify,
        NotifyAndDelete
    }

    public class MessageInterceptorEventArgs : EventArgs
    {
        public MessageInterceptorEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }

    public delegate void MessageInterceptorEventHandler(object sender, MessageInterceptorEventArgs e);

    public class MessageInterceptor : IDisposable
    {
        private static readonly List<MessageInterceptor> Live = new List<MessageInterceptor>();

        public event MessageInterceptorEventHandler MessageReceived;

        public MessageInterceptor(InterceptionAction interceptionAction, bool useFormThread)
        {
            lock (Live) Live.Add(this);
        }

        public void Dispose()
        {
            lock (Live) Live.Remove(this);
        }

        /// <summary>Test hook: an SMS from <paramref name="from"/> arrives; raises MessageReceived (on the caller's thread) on every interceptor not disposed.</summary>
        public static void Deliver(string from, string body)
        {
            var message = new SmsMessage(null, body) { From = new Recipient(from) };
            MessageInterceptor[] live;
            lock (Live) live = Live.ToArray();
            foreach (var i in live)
            {
                if (i.MessageReceived != null)
                    i.MessageReceived(i, new MessageInterceptorEventArgs(message));
            }
        }
    }
}
