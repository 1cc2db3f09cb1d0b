/*
 * Checks the configured account against the update service. A Credential is built from the stored
 * username and decoded password, and a client on the configured Url and proxy is started. The
 * client then asks for the available resources and is stopped. Any exception, a refused account
 * included, becomes a TestingServiceException with that exception's message.
 */
using System;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.Diagnostics;

namespace SolnoRa.LiveUpdate.Client.Diagnostics.Providers
{
    /// <summary>
    /// Passes when the update service answers a request made with the configured account; a
    /// refused account is reported with the service's message.
    /// </summary>
    public class WebServiceUserTest : TestingServiceBase
    {
        public WebServiceUserTest(Common.Settings configuration)
            : base(configuration)
        {
        }

        public override string Name
        {
            get { return "WebServiceUserTest"; }
        }

        public override string Description
        {
            get { return "Accesso al servizio con l'utente configurato"; }
        }

        protected override TestingServiceResults Test()
        {
            Credential _credential = new Credential();
            _credential.Username = Configuration.Username;
            // The stored password is encoded. The key is the same literal ProxySettings uses, and
            // Misc.Decode reverses Encode's Base64 and xor steps.
            _credential.Password = SolnoRa.Common.Utils.Misc.Decode(Configuration.Password, "oTfTtATN");
            SolnoRaLiveUpdateClient _client = new SolnoRaLiveUpdateClient(Configuration.Url);
            _client.Proxy = Configuration.Proxy;
            try
            {
                _client.Start();
                _client.RequestAvailableResources(_credential, new UserInformation());
                _client.Stop();
            }
            catch (Exception exc)
            {
                throw new TestingServiceException(exc.Message);
            }
            return TestingServiceResults.Passed;
        }
    }
}
