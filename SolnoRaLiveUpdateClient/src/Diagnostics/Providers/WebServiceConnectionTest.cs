/*
 * Checks that the update web service at the configured URL answers, by building a proxy from the
 * settings and calling Discover on a new UpdateService client. The result is Passed only when
 * Discover returns. Any exception raised inside the try block becomes a TestingServiceException,
 * and for a WebException the inner exception's message is used when there is one.
 */
using System;
using System.Net;
using SolnoRa.LiveUpdate.Common.Diagnostics;

namespace SolnoRa.LiveUpdate.Client.Diagnostics.Providers
{
    public class WebServiceConnectionTest : TestingServiceBase
    {
        public WebServiceConnectionTest(Common.Settings configuration)
            : base(configuration)
        {
        }

        public override string Name
        {
            get { return "WebServiceConnectionTest"; }
        }

        public override string Description
        {
            get { return "Connessione al sito Velmora"; }
        }

        protected override TestingServiceResults Test()
        {
            TestingServiceResults _results = TestingServiceResults.Failed;
            // Stays null for any connection type the switch does not list; null then makes the
            // client use an empty proxy.
            System.Net.WebProxy _proxy = null;
            // This proxy setup mirrors SolnoRaLiveUpdateClient.Reset, so the test goes the same
            // way as the real client. Keep the two in step.
            switch (Configuration.Proxy.ConnectionType)
            {
                case SolnoRa.Common.ProxySettingsConnectionTypes.DefaultProxy:
                    _proxy = WebProxy.GetDefaultProxy();
                    break;
                case SolnoRa.Common.ProxySettingsConnectionTypes.NoProxy:
                    _proxy = new WebProxy();
                    break;
                case SolnoRa.Common.ProxySettingsConnectionTypes.Proxy:
                    // Only the first entry of Proxys is used, so this connection type needs at
                    // least one entry.
                    _proxy = new WebProxy(Configuration.Proxy.Proxys[0]);
                    switch (Configuration.Proxy.AuthenticationType)
                    {
                        case SolnoRa.Common.ProxySettingsAuthenticationTypes.Basic:
                            _proxy.Credentials = new NetworkCredential(Configuration.Proxy.Username, Configuration.Proxy.GetPassword());
                            break;
                        case SolnoRa.Common.ProxySettingsAuthenticationTypes.NTLM:
                            string _domainname = Utils.GetDomainName(Configuration.Proxy.Username);
                            string _username = Utils.GetUsername(Configuration.Proxy.Username);
                            if (_domainname.Length == 0)
                                _proxy.Credentials = new System.Net.NetworkCredential(_username, Configuration.Proxy.GetPassword());
                            else
                                _proxy.Credentials = new System.Net.NetworkCredential(_username, Configuration.Proxy.GetPassword(), _domainname);
                            break;
                    }
                    break;
            }

            try
            {
                using (localhost.UpdateService _liveupdate = new localhost.UpdateService())
                {
                    if (_proxy == null)
                        _liveupdate.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                    else
                        _liveupdate.Proxy = _proxy;

                    _liveupdate.Url = Configuration.Url;
                    // Discover fetches the service description from Url, so it fails when the
                    // address cannot be reached or does not serve a web service.
                    _liveupdate.Discover();
                    _results = TestingServiceResults.Passed;
                }
            }
            catch (System.Net.WebException exc)
            {
                throw new TestingServiceException(exc.InnerException != null ? exc.InnerException.Message : exc.Message);
            }
            catch (Exception exc)
            {
                throw new TestingServiceException(exc.Message);
            }

            return _results;
        }
    }
}
