/*
 * Connects the live update framework to the update web service through an UpdateService SOAP
 * client. Start creates that client for ConnectionString, and Reset rebuilds it with proxy
 * settings. The members that call the service use this client, so Start must run before
 * RequestAvailableResources, IsAlive or Stop. RequestAvailableResources sends the installed
 * products and their module versions to GetUpdates and turns each answer into a pending resource,
 * adding a document resource when the update has a document URL. RequestResourceLocation splits
 * login details out of a download URL.
 */
using System;
using System.Collections.Generic;
using System.Net;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.Diagnostics;
using SolnoRa.LiveUpdate.Client.ProductProviders;
using SolnoRa.LiveUpdate.Client.Diagnostics;
using SolnoRa.LiveUpdate.Client.Diagnostics.Providers;

namespace SolnoRa.LiveUpdate.Client
{
    public class SolnoRaLiveUpdateClient : LiveUpdateClientProvider
    {
        /// <summary>
        /// Null until Start. Reset replaces it when Proxy is set, and the ConnectionString setter
        /// keeps its Url in step.
        /// </summary>
        private localhost.UpdateService _liveupdate;
        private ProductProviderCollection _providers;

        public SolnoRaLiveUpdateClient(string connectionString)
            : base(connectionString)
        {
            _providers = new ProductProviderCollection();
            _providers.Add(new eBridgeProductProvider());
        }

        #region Override Methods
        public override TestingServiceCollection GetDiagnosticsProviders(Settings settings)
        {
            // A new collection of six tests is built on each call, in the order listed.
            TestingServiceCollection _tests = new TestingServiceCollection();
            _tests.Add(new ProxyServerTest(settings));
            _tests.Add(new WebServiceConnectionTest(settings));
            _tests.Add(new WebServiceUserTest(settings));
            _tests.Add(new BitsConnectionTest(settings));
            _tests.Add(new StorageTest(settings));
            _tests.Add(new eBridgeConnectionTest(settings));
            return _tests;
        }

        public override bool CheckUserAccount(Credential credential)
        {
            // Always true; no call is made to the service.
            return true;
        }

        public override PendingResourceCollection RequestAvailableResources(Credential credential, UserInformation userinfo)
        {
            // The credentials are set on the shared client before each request, replacing those of
            // an earlier call.
            _liveupdate.CustomerCredentialsValue = new localhost.CustomerCredentials();
            _liveupdate.CustomerCredentialsValue.Code = credential.Username;
            _liveupdate.CustomerCredentialsValue.Password = credential.Password;

            List<localhost.ClientStatus> _statuses = new List<localhost.ClientStatus>();
            // One ClientStatus per installed product: the product name becomes the code, and each
            // module is sent with its name and version.
            foreach (ProductInformation _info in userinfo.InstalledProducts)
            {
                localhost.ClientStatus _status = new localhost.ClientStatus();
                _status.ProductCode = _info.Name;

                List<localhost.Module> _statusModules = new List<localhost.Module>();
                foreach (Module _module in _info.GetModules())
                {
                    localhost.Module _statusModule = new localhost.Module();
                    _statusModule.Code = _module.Name;
                    _statusModule.Version = _module.Version;
                    _statusModules.Add(_statusModule);
                }
                _status.Modules = _statusModules.ToArray();

                _statuses.Add(_status);
            }

            PendingResourceCollection _resources = new PendingResourceCollection();
            // Each update returned becomes one resource. Name is the last URL segment, so a
            // package URL ending in "/pkg/update.zip" gives "update.zip".
            foreach (localhost.UpdateInfo _update in _liveupdate.GetUpdates(_statuses.ToArray()))
            {
                PendingResource _resource = new PendingResource();
                _resource.Description = _update.Description;
                _resource.Name = getResourceName(_update.PackageUrl);
                _resource.Id = _update.ReleaseCode;
                _resource.ReleaseDate = _update.ReleaseDate;
                _resource.Size = _update.Size;
                // Only module packages become installations; every other package type is reported as
                // an update.
                _resource.Type = (_update.PackageType == Common.LiveUpdateTypes.Module) ? PendingResourceTypes.Installation : PendingResourceTypes.Update;
                _resource.Url = _update.PackageUrl;
                _resource.Contents = new ProductInformation();
                _resource.Contents.Name = _update.ProductCode;

                foreach (localhost.ModuleOut _updateModule in _update.Modules)
                {
                    Module _module = new Module();
                    _module.Name = _updateModule.Code;
                    _module.Version = _updateModule.Version;
                    _module.MinimumVersion = _updateModule.MinVersion;

                    // A module goes under the first installed product line that already has a
                    // module of the same name, and takes that module's description. A module found
                    // in no installed line is left out of Contents.
                    foreach (Common.ProductLine _productLine in userinfo.InstalledProducts[_update.ProductCode].ProductLines)
                    {
                        Module _installedModule = _productLine.Modules[_module.Name];
                        if (_installedModule != null)
                        {
                            _module.Description = _installedModule.Description;
                            // The product line is created in Contents on first use, copying the
                            // installed line's name and description.
                            if (_resource.Contents.ProductLines[_productLine.Name] == null)
                                _resource.Contents.ProductLines.Add(new Common.ProductLine(_productLine.Name, _productLine.Description));

                            _resource.Contents.ProductLines[_productLine.Name].Modules.Add(_module);
                            break;
                        }
                    }
                }

                _resources.Add(_resource);
                if (!String.IsNullOrEmpty(_update.DocumentUrl))
                {
                    // The document copy gets the id with "_Document" appended, so release "R1"
                    // gives "R1_Document". AssociatedResourceId is set after the clone, so only
                    // the main resource carries the link.
                    PendingResource _document = _resource.Clone();
                    _document.Id = _resource.Id + "_Document";
                    _resource.AssociatedResourceId = _document.Id;

                    _document.Type = PendingResourceTypes.Document;
                    _document.Name = getResourceName(_update.DocumentUrl);
                    _document.Url = _update.DocumentUrl;
                    _resources.Add(_document);

                }
            }

            return _resources;

        }

        public override PendingResourceLocation RequestResourceLocation(Credential credential, string id, string url)
        {
            PendingResourceLocation _resource = new PendingResourceLocation();
            _resource.Id = id;

            Uri _uri = new Uri(url);
            _resource.Url = (_uri.UserInfo.Length > 0) ? _uri.OriginalString.Replace(_uri.UserInfo + "@", String.Empty) : url;
            string[] _logins = _uri.UserInfo.Split(':');
            _resource.Username = _logins[0];
            _resource.Password = _logins.Length > 1 ? _logins[1] : String.Empty;
            return _resource;
        }

        /// <summary>
        /// Takes the last entry of Uri.Segments; for a URL ending in "/" that entry is the final
        /// folder with its slash. A relative URL makes the Uri constructor throw.
        /// </summary>
        private string getResourceName(string url)
        {
            Uri _uri = new Uri(url);
            return _uri.Segments[_uri.Segments.Length - 1];
        }

        public override void UpdateResourceInformation(Credential credential, string id)
        {
            // Always throws; this provider does not support updating resource information.
            throw new ApplicationException("Il WebService non contiene il metodo UpdateResourceInformation.");
        }

        /// <summary>
        /// A SoapException is wrapped with a fixed text followed by its message. Any other
        /// exception that has an inner exception is wrapped with both messages joined by a line
        /// break; one without an inner exception is thrown again as it is.
        /// </summary>
        public override void IsAlive()
        {
            try
            {
                _liveupdate.AllowAutoRedirect = true;
                _liveupdate.Discover();
            }
            catch (System.Web.Services.Protocols.SoapException exc)
            {
                throw new Exception("Mancata connessione al server o servizio non disponibile.\r\nDettagli:\r\n" + exc.Message, exc);
            }
            catch (Exception exc)
            {
                if (exc.InnerException != null)
                    throw new Exception(exc.Message + "\r\n" + exc.InnerException.Message, exc);
                else
                    throw exc;

            }
        }

        /// <summary>
        /// base.Start runs before the client exists. Reset then replaces this first client whenever
        /// Proxy is not null, so the first client stays in use only when Proxy is null.
        /// </summary>
        public override void Start()
        {
            SolnoRa.Common.Utils.Misc.WriteDebug("LiveUpdateClient.Start", "Begin");
            base.Start();
            SolnoRa.Common.Utils.Misc.WriteDebug("LiveUpdateClient.Start", "new localhost service");
            _liveupdate = new localhost.UpdateService();

            _liveupdate.AllowAutoRedirect = true;
            _liveupdate.Url = ConnectionString;
            Reset();

            SolnoRa.Common.Utils.Misc.WriteDebug("LiveUpdateClient.Start", "End");


        }

        public override void Reset()
        {
            WebProxy _proxy = null;

            SolnoRa.Common.Utils.Misc.WriteDebug("LiveUpdateClient.Reset", "Begin");

            // With no proxy settings nothing changes, and the current client keeps its default
            // proxy.
            if (Proxy != null)
            {
                
                // The old client is disposed before its replacement is created, so only one
                // instance is held.
                if (_liveupdate != null)
                    _liveupdate.Dispose();
                SolnoRa.Common.Utils.Misc.WriteDebug("LiveUpdateClient.Reset", "new localhost.LiveUpdateService");
                _liveupdate = new localhost.UpdateService();

                SolnoRa.Common.Utils.Misc.WriteDebug("LiveUpdateClient.Reset", "init");
                _liveupdate.AllowAutoRedirect = true;
                _liveupdate.Url = ConnectionString;
                switch (Proxy.ConnectionType)
                {
                    case SolnoRa.Common.ProxySettingsConnectionTypes.DefaultProxy:
                        _liveupdate.Proxy = WebProxy.GetDefaultProxy();
                        break;
                    case SolnoRa.Common.ProxySettingsConnectionTypes.NoProxy:
                        _liveupdate.Proxy = new WebProxy();
                        break;
                    case SolnoRa.Common.ProxySettingsConnectionTypes.Proxy:
                        // Only the first entry of Proxys is used.
                        _proxy = new WebProxy(Proxy.Proxys[0]);
                        switch (Proxy.AuthenticationType)
                        {
                            case SolnoRa.Common.ProxySettingsAuthenticationTypes.Basic:
                                _proxy.Credentials = new NetworkCredential(Proxy.Username, Proxy.GetPassword());
                                break;
                            case SolnoRa.Common.ProxySettingsAuthenticationTypes.NTLM:
                                string _domainname = Utils.GetDomainName(Proxy.Username);
                                string _username = Utils.GetUsername(Proxy.Username);
                                if (_domainname.Length == 0)
                                    _proxy.Credentials = new System.Net.NetworkCredential(_username, Proxy.GetPassword());
                                else
                                    _proxy.Credentials = new System.Net.NetworkCredential(_username, Proxy.GetPassword(), _domainname);
                                break;
                        }
                        // Only this case uses _proxy. An unlisted connection type leaves the new
                        // client's Proxy unset.
                        _liveupdate.Proxy = _proxy;
                        break;
                }
            }

            SolnoRa.Common.Utils.Misc.WriteDebug("LiveUpdateClient.Reset", "End");

        }

        public override void Stop()
        {
            base.Stop();
            // Disposes without a null check, so Start must have run.
            _liveupdate.Dispose();
        }

        public override string ConnectionString
        {
            get
            {
                return base.ConnectionString;
            }
            set
            {
                base.ConnectionString = value;
                // The Url of a running client follows the new value, so later calls go to the new
                // address without a restart.
                if (_liveupdate != null)
                    _liveupdate.Url = ConnectionString;
            }
        }

        public override ProductProviderCollection Providers
        {
            get
            {
                return _providers;
            }
        }
        #endregion
    }
}
