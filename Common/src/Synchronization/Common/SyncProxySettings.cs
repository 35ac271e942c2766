/*
 * Holds the proxy settings for synchronization: a flag for whether a proxy is used, plus host,
 * port, user name and password, all set by the constructor and writable afterwards.
 */
namespace Common.Synchronization.Common
{
    public class SyncProxySettings
    {
        public bool UseProxy { get; set; }

        public string ProxyHost { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyUserPassword { get; set; }

        public SyncProxySettings(bool useProxy, string proxyHost, int proxyPort, string proxyUser, string proxyPass)
        {
            UseProxy = useProxy;
            ProxyHost = proxyHost;
            ProxyPort = proxyPort;
            ProxyUserName = proxyUser;
            ProxyUserPassword = proxyPass;
        }
    }
}
