/*
 * Event data for sync progress, made up of received and sent counts, a state message and the host.
 */
using System;

namespace Common.Classes
{
    public class SyncProgressArgs: EventArgs
    {
        public long Received { get; set; }
        public long Sent { get; set; }
        public string StateMessage { get; set; }

        public string Host { get; set; }
    }
}
