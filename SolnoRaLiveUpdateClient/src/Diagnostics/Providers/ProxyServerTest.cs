/*
 * Checks the proxy setting. Any connection type but Proxy passes at once. Otherwise a TCP
 * connection to the first Proxys entry must open, and any failure becomes a
 * TestingServiceException carrying the error's message.
 */
using System;
using System.Net.Sockets;
using SolnoRa.LiveUpdate.Common.Diagnostics;

namespace SolnoRa.LiveUpdate.Client.Diagnostics.Providers
{
    /// <summary>
    /// Passes when no proxy is configured; otherwise the first configured proxy must accept a
    /// connection.
    /// </summary>
    public class ProxyServerTest : TestingServiceBase
    {
        public ProxyServerTest(Common.Settings configuration)
            : base(configuration)
        {
        }

        public override string Name
        {
            get { return "ProxyServerTest"; }
        }

        public override string Description
        {
            get { return "Connessione al server proxy"; }
        }

        protected override TestingServiceResults Test()
        {
            if (Configuration.Proxy.ConnectionType != SolnoRa.Common.ProxySettingsConnectionTypes.Proxy)
                return TestingServiceResults.Passed;
            try
            {
                Uri _proxy = new Uri("http://" + Configuration.Proxy.Proxys[0].Replace("http://", String.Empty));
                using (TcpClient _client = new TcpClient(_proxy.Host, _proxy.Port))
                    return TestingServiceResults.Passed;
            }
            catch (Exception exc)
            {
                throw new TestingServiceException("Il server proxy non risponde: " + exc.Message);
            }
        }
    }
}
