/*
 * Checks that the installed eBridge product information can be read. An eBridgeProductProvider
 * gets its settings section and must return non-null information; otherwise the test fails, naming
 * the provider's ProductInformationPath.
 */
using System;
using SolnoRa.LiveUpdate.Common.Diagnostics;
using SolnoRa.LiveUpdate.Client.ProductProviders;

namespace SolnoRa.LiveUpdate.Client.Diagnostics
{
    /// <summary>
    /// Passes when the installed eBridge product information named in the eBridge options can be
    /// read.
    /// </summary>
    public class eBridgeConnectionTest : TestingServiceBase
    {
        public eBridgeConnectionTest(Common.Settings configuration)
            : base(configuration)
        {
        }

        public override string Name
        {
            get { return "eBridgeConnectionTest"; }
        }

        public override string Description
        {
            get { return "Informazioni sul prodotto eBridge installato"; }
        }

        protected override TestingServiceResults Test()
        {
            eBridgeProductProvider _provider = new eBridgeProductProvider();
            // The section is looked up by the provider's own Name, and the options are set before
            // GetInformation is called.
            _provider.SetOptions(Configuration.ProviderSections[_provider.Name]);
            if (_provider.GetInformation() == null)
                throw new TestingServiceException("Impossibile leggere le informazioni del prodotto eBridge da \"" + _provider.ProductInformationPath + "\".");
            return TestingServiceResults.Passed;
        }
    }
}
