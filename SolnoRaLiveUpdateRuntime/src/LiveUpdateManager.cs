/*
 * Runs a self-updating client. It reads its configuration from files beside the assembly and
 * builds a set of product providers, a download manager and a resource finder, then forwards their
 * events as its own. Updates the finder reports are held in Status as pending downloads. Finished
 * downloads move into Storage, and views of installed and installable updates are worked out by
 * comparing module versions with what each provider reports locally. After Start, a timer looks in
 * Storage for a newer installable version of the updater itself and runs its installer. Stop halts
 * every part and saves settings, schedule and storage.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;

using SolnoRa.Common.Utils;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.Diagnostics;
using SolnoRa.Runtime.Services;
using SolnoRa.Runtime.Services.Schedulation;
using Module = SolnoRa.LiveUpdate.Common.Module;

namespace SolnoRa.LiveUpdate.Runtime
{
	/// <summary>
	/// Built by its constructors with Initialize already run. Start must be called before the
	/// timer, providers, scheduler and finder are active, and Stop saves state. Status and Storage
	/// are read lazily on first access and then kept for the object's lifetime.
	/// </summary>
	public class LiveUpdateManager: Component, ILiveUpdateManager
    {
        private Scheduler _scheduler = null;
        private DownloadManager _mgr = null;
        private ResourceFinder _resourceFinder = null;
        private Settings _settings = null;
        private Status _status = null;
        private Storage _storage = null;
        private ProductProviderCollection _productProviders = null;
        /// <summary>
        /// Updates that are new since the previous finder result. It is a fresh empty collection
        /// after Start and null after Stop.
        /// </summary>
        private PendingResourceCollection _lastAvailableResources = null;
        /// <summary>
        /// Timer that drives checkUpdate. It is created in Start and disposed in Stop or Dispose.
        /// </summary>
        private System.Threading.Timer _checkUpdate = null;
        /// <summary>
        /// Set while LaunchLiveUpdateUpdates is running an installer, so that a second call made
        /// meanwhile does nothing.
        /// </summary>
        private bool _isUpdating = false;
        LiveUpdateClientProvider _liveupdateClientProvider = null;
        LiveUpdateProviderDefinition _providerdef = null;
        private System.ComponentModel.Container components = null;
        
        /// <summary>
        /// Adding this object to the container first lets the container dispose it. Initialize
        /// swallows most of its own failures, so fields it did not reach stay null.
        /// </summary>
        internal LiveUpdateManager(System.ComponentModel.IContainer container)
		{
			/// Required for Windows.Forms Class Composition Designer support
			container.Add(this);
			InitializeComponent();
            Initialize();
		}

        internal LiveUpdateManager()
		{
			/// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
            Initialize();
		}
        
        #region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
        
        /// <summary>
        /// Only the timer, the resource finder and the designer container are released here. A
        /// finalizer pass (disposing false) only reaches the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if (_checkUpdate != null) _checkUpdate.Dispose();
                if (_resourceFinder != null) _resourceFinder.Dispose();
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public static string Version
        {
            get
            {
                return new Version(1, 3, 0, 0).ToString();
            }
        }

        /// <summary>
        /// Add's return value replaces the argument, and that returned provider is the one
        /// configured from the settings section keyed by its Name. Failures are swallowed, so one
        /// failing provider does not stop the others from being installed.
        /// </summary>
        private void InstallProductProvider(ProductProviderBase ppb)
        {
            try
            {
                ppb = _productProviders.Add(ppb);
                ppb.SetOptions(this.Settings.ProviderSections[ppb.Name]);
            }
            catch
            {
            }
        }

		/// <summary>
		/// Order matters here. Settings give the URL for the client provider, and that provider
		/// lists the extra product providers. The collection must exist before the built-in
		/// provider and the others are installed. Any exception skips the remaining steps without
		/// being reported, and the finally block still writes the settings.
		/// </summary>
		private void Initialize()
		{
            try
            {
                _settings = Settings.Read(AppPath("liveupdate.config"));
                _scheduler = Scheduler.Read(AppPath("scheduler.config"));
                _providerdef = LiveUpdateProviderDefinition.Read(AppPath("provider.config"));
                _liveupdateClientProvider = _providerdef.CreateProvider(AppPath(),_settings.Url);

                _productProviders = new ProductProviderCollection();

                this.InstallProductProvider(new LiveUpdateProductProvider());
                foreach (ProductProviderBase ppb in _liveupdateClientProvider.Providers) this.InstallProductProvider(ppb);
                // A DownloadManager that fails to build leaves _mgr null. The download events are
                // then not wired, and the resource finder is still created.
                try
                {
                    _mgr = new DownloadManager(this);
                }
                catch
                {
                }
                if (_mgr != null)
                {
                    _mgr.DownloadProgress += new DownloadProgressEventHandler(_mgr_DownloadProgress);
                    _mgr.Error += new DownloadErrorEventHandler(_mgr_Error);
                    _mgr.Refresh += new DownloadEventHandler(_mgr_Refresh);
                    _mgr.DownloadComplete += new DownloadEventHandler(_mgr_DownloadComplete);
                    _mgr.DownloadAbort += new DownloadEventHandler(_mgr_DownloadAbort);
                }
                _resourceFinder = new ResourceFinder(this,this._liveupdateClientProvider);
                _resourceFinder.Error += new ResourceFinderErrorEventHandler(_resourceFinder_Error);
                _resourceFinder.AvailableUpdates += new ResourceFinderEventHandler(_resourceFinder_AvailableUpdates);                
            }
            catch
            {
            }
            finally
            {
                _settings.Write();
            }
		}

        /// <summary>
        /// Returns null when the client provider offers no diagnostic services. Any exception
        /// reaches the caller unchanged.
        /// </summary>
        public TestingServiceReport LaunchDiagnostic()
        {
            TestingServiceReport  _report = null;
            try
            {
                TestingServiceCollection _services = this._liveupdateClientProvider.GetDiagnosticsProviders(this.Settings);
                if (_services != null) _report = Diagnostic.Launch(_services);
            }
            catch
            {
                throw;
            }
            return _report;
        }

        public ProductProviderCollection ProductProviders
        {
            get { return _productProviders; }
        }

        internal ResourceFinder ResourceFinder
        {
            get { return _resourceFinder; }
        }

        internal DownloadManager DownloadManager
        {
            get { return _mgr; }
        }

        public Scheduler Scheduler
        {
            get { return _scheduler; }
        }

        /// <summary>
        /// Only Installation and Update entries are considered, in ascending Date order.
        /// Product information is cached per name for the duration of one call.
        /// </summary>
        public PendingResourceCollection InstalledResources
        {
            get
            {
                PendingResourceCollection _new = new PendingResourceCollection(this.Storage);
                ListDictionary _products = new ListDictionary();
                // The clone is sorted so the stored collection keeps its own order. SetStorage
                // attaches the clone to the same storage.
                PendingResourceCollection _sorted = this.Storage.Resources.Clone();
                _sorted.SetStorage(this.Storage);
                _sorted.Sort(PendingResourceSortBy.Date,PendingResourceSortOrder.Ascending);
                foreach(PendingResource _resource in _sorted)
                {
                    
                    switch (_resource.Type)
                    {
                        case PendingResourceTypes.Installation:
                        case PendingResourceTypes.Update:
                            ProductInformation _productLocal = null;
                            // The per-call cache only keeps non-null results, so a provider
                            // returning null is asked again for each resource of that product.
                            if ((_productLocal = _products[_resource.Contents.Name] as ProductInformation) == null)
                            {
                                ProductProviderBase _pp = this.ProductProviders[_resource.Contents.Name];
                                if (_pp != null)
                                {
                                    if ((_productLocal = _pp.GetInformation()) != null) _products.Add(_resource.Contents.Name,_productLocal);
                                }
                            }
                            if (_productLocal != null)
                            {
                                bool _install = true;
                                ModuleCollection _localmodules = _productLocal.GetModules();
                                ModuleCollection _remotemodules = _resource.Contents.GetModules();

                                if (_localmodules.Count > 0)
                                {
                                    foreach (Module _rmod in _remotemodules)
                                    {
                                        Module _lmod = null;
                                        if ((_lmod = _localmodules[_rmod.Name]) != null)
                                        {
                                            if (CompareVersion(_rmod.Version, _lmod.Version) > 0)
                                            {
                                                _install = false;
                                                break;
                                            }
                                        }
                                    }


                                }
                                else
                                {
                                    _install = false;
                                }

                                if (_install) _new.Add(_resource);
                            }
                            break;
                    }
                }
                return _new;
            }
        }

        /// <summary>
        /// A resource is included when at least one remote module matching a local module is newer
        /// than it and the local version is not below that module's MinimumVersion. For example,
        /// local 1.2 includes a remote 1.5 with minimum 1.0, but not one with minimum 1.3. Remote
        /// modules with no local counterpart never qualify.
        /// </summary>
        public PendingResourceCollection InstallableResources
        {
            get
            {
                PendingResourceCollection _new = new PendingResourceCollection(this.Storage);
                ListDictionary _products = new ListDictionary();
                PendingResourceCollection _sorted = this.Storage.Resources.Clone();
                _sorted.SetStorage(this.Storage);
                _sorted.Sort(PendingResourceSortBy.Date,PendingResourceSortOrder.Ascending);
                foreach(PendingResource _resource in _sorted)
                {
                    
                    switch (_resource.Type)
                    {
                        case PendingResourceTypes.Installation:
                        case PendingResourceTypes.Update:
                            ProductInformation _productLocal = null;
                            if ((_productLocal = _products[_resource.Contents.Name] as ProductInformation) == null)
                            {
                                ProductProviderBase _pp = this.ProductProviders[_resource.Contents.Name];
                                if (_pp != null)
                                {
                                    if ((_productLocal = _pp.GetInformation()) != null) _products.Add(_resource.Contents.Name, _productLocal);
                                }
                            }
                            if (_productLocal != null)
                            {
                                bool _install = false;
                                ModuleCollection _localmodules = _productLocal.GetModules();
                                ModuleCollection _remotemodules = _resource.Contents.GetModules();

                                foreach (Module _rmod in _remotemodules)
                                {
                                    Module _lmod = null;
                                    if ((_lmod = _localmodules[_rmod.Name]) != null)
                                    {
                                        if ( 
                                            (CompareVersion(_rmod.Version,_lmod.Version) > 0) 
                                            && 
                                            !(CompareVersion(_rmod.MinimumVersion,_lmod.Version)> 0 )
                                           )
                                        {
                                            _install = true;
                                            break;
                                        }
                                    }
                                }

                                if (_install) _new.Add(_resource);
                            }
                            break;
                    }
                }
                return _new;
            }
        }

        /// <summary>
        /// Returns the sign of the comparison of two dotted versions. A string that cannot be
        /// parsed, including null, counts as 1.0.0. Parts are compared as numbers, so
        /// CompareVersion("1.10", "1.9") is positive, whereas plain string order would put it
        /// first.
        /// </summary>
        private int CompareVersion(string v1, string v2)
        {
            Version _v1 = new Version(1, 0, 0);
            Version _v2 = new Version(1, 0, 0);
            try
            {
                _v1 = new Version(v1);
            }
            catch
            {
            }
            try
            {
                _v2 = new Version(v2);
            }
            catch
            {
            }
            return _v1.CompareTo(_v2);
        }

        /// <summary>
        /// Null until Start has run, and null again after Stop.
        /// </summary>
        public PendingResourceCollection LastAvailableResources
        {
            get { return _lastAvailableResources; }
        }

        /// <summary>
        /// Status holds the updates found but not yet moved into Storage. The download handlers
        /// look jobs up here by id.
        /// </summary>
        public PendingResourceCollection AvailableResources
        {
            get { return this.Status.Resources; }
        }

        /// <summary>
        /// Returns the folder of the executing assembly itself, with an empty relative part.
        /// </summary>
        public string AppPath()
        {
            return AppPath(string.Empty);
        }

        /// <summary>
        /// Paths are based on the assembly's folder rather than the current directory, so the
        /// config files are found wherever the process was started from.
        /// </summary>
        public string AppPath(string path)
        {
            string _path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(_path, path);
        }

        /// <summary>
        /// An empty StoragePath defaults to a Download folder beside the assembly, created when
        /// missing. Creation errors are ignored. NetworkStoragePath is recomputed from StoragePath
        /// on every call, including when a path was configured.
        /// </summary>
        public string StoragePath()
        {
            if (Settings.StoragePath == null || Settings.StoragePath.Length == 0)
            {
                Settings.StoragePath = AppPath("Download");
                try
                {
                    if (!Directory.Exists(this.Settings.StoragePath))
                        Directory.CreateDirectory(this.Settings.StoragePath);
                }
                catch
                {
                }
            }
               

            Settings.NetworkStoragePath = Misc.GetNetworkPath(Settings.StoragePath);
            return this.Settings.StoragePath;
        }

        public string StoragePath(string path)
        {
            return Path.Combine(this.StoragePath(), path);
        }

        public Settings Settings
        {
            get { return _settings; }
        }

        
        public bool CheckConnection(string description)
        {
            return CheckConnection(description,false);
        }

        /// <summary>
        /// Whatever the outcome, every provider is told the connection state and a message: empty
        /// on success, otherwise the description, a blank line and the exception text. An exception
        /// is thrown only when throwException is true and the test failed. Errors while notifying
        /// providers are ignored.
        /// </summary>
        public bool CheckConnection(string description,bool throwException)
        {
            bool _connected = false;
            bool _error = false;
            string _problem = String.Empty;
            try
            {
                _resourceFinder.Test();
                _connected = true;
            }
            catch (Exception ex)
            {
                _problem = description + "\r\n\r\n" + ex.Message;
                _error = true;
            }
            try
            {
                foreach (ProductProviderBase _ppb in _productProviders)
                {
                    _ppb.SetConnectionState(_connected);
                    _ppb.SetServerMessage(_problem);
                }
            }
            catch
            {
            }

            if (throwException & _error) throw new Exception(_problem);
            return _connected;
        }

        /// <summary>
        /// Runs the same finder test as CheckConnection, but does not notify providers and never
        /// throws.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool _connected = false;
                try
                {
                    _resourceFinder.Test();
                    _connected = true;
                }
                catch
                {
                }
                return _connected;
            }
        }

        /// <summary>
        /// The first access reads storage.config from the storage folder. That read goes through
        /// StoragePath, which creates the default folder and sets NetworkStoragePath. The file is
        /// refreshed once, and the same instance is returned from then on.
        /// </summary>
        public Storage Storage
        {
            get
            {
                if (_storage == null)
                {
                    _storage = Storage.Read(
                        this.StoragePath("storage.config")
                        );
                    _storage.Refresh();
                }
                return _storage;
            }
        }

        public void CheckUpdates()
        {
            _resourceFinder.CheckUpdates();
        }

        /// <summary>
        /// Each step has its own catch so that a failure in one still lets the later ones run. If
        /// the settings file cannot be read again, the settings already loaded are kept.
        /// </summary>
        public void Start()
        {
            try
            {
                _settings = Settings.Read( AppPath("liveupdate.config"));
            }
            catch
            {
            }
            try
            {
                // Reading Storage here, if it was not read before, runs StoragePath, which fills
                // in the NetworkStoragePath used just below to give each provider its storage
                // folder.
                _lastAvailableResources = new PendingResourceCollection(this.Storage);
                foreach (ProductProviderBase _ppb in ProductProviders)
                {
                    try
                    {
                        _ppb.SetStorage(Path.Combine(Settings.NetworkStoragePath, Storage.Name));
                        _ppb.Start(this);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.Write(ex.Message);
            }

            try
            {
                _scheduler.Start();
            }
            catch
            {
            }

            // riavvio dei job di download non conclusi
            try
            {
                _mgr.Start();
            }
            catch
            {
            }

            // Cancellazione di job non più necessari
            try
            {
                // A download job is cancelled when Status has no resource with the job's id,
                // because job ids and resource ids are the same value.
                foreach (JobInformation _j in _mgr.Jobs) 
                {
                    try
                    {
                        if (this.AvailableResources[_j.Id] == null) _j.Cancel();
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {
            }

            // riavvio del motore di ricerca aggiornamenti
            try
            {
                _resourceFinder.Start(_settings.Url, _settings.Username, _settings.Password);
            }
            catch
            {
            }

            try
            {
                // The first check comes after 10 seconds. checkUpdate then resets the interval to
                // the configured CheckUpdateTimeout.
                _checkUpdate = new System.Threading.Timer(new System.Threading.TimerCallback(checkUpdate), null, 10000, 10000);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread. It installs the best stored self-update
        /// newer than Version, if there is one, and then reschedules itself. Exceptions from either
        /// step are dropped so the timer keeps running. The null check covers a Stop that has
        /// already cleared the timer.
        /// </summary>
        private void checkUpdate(Object state)
        {
            try
            {
                this.LaunchLiveUpdateUpdates(this.NextUpdate(Version));
            }
            catch
            {
            }
            try
            {
                if (_checkUpdate != null ) _checkUpdate.Change(this._settings.CheckUpdateTimeout, this._settings.CheckUpdateTimeout);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both helpers read the first module of the first product line. A self-update is expected
        /// to have the same shape that LiveUpdateProductProvider builds.
        /// </summary>
        string LiveUpdateMinimumVersion(ProductInformation product)
        {
            return product.ProductLines[0].Modules[0].MinimumVersion;
        }
        string LiveUpdateVersion(ProductInformation product)
        {
            return product.ProductLines[0].Modules[0].Version;        
        }

        /// <summary>
        /// A product counts as this updater when its name equals the ProductName in the settings.
        /// </summary>
        bool IsLiveUpdate(ProductInformation product)
        {
            return product != null && product.Name == this._settings.ProductName; 
        }
        public PendingResource NextUpdate(string version)
        {
            PendingResource _next = null;

            foreach (PendingResource _resource in this.Storage.Resources)
            {
                switch (_resource.Type)
                {
                    case PendingResourceTypes.Installation:
                    case PendingResourceTypes.Update:
                        if (IsLiveUpdate(_resource.Contents))
                        {
                            if (_resource.CanInstall)
                            {
                                int _com = this.CompareVersion(version, LiveUpdateVersion(_resource.Contents));
                                int _min = this.CompareVersion(version, this.LiveUpdateMinimumVersion(_resource.Contents));
                                if (_com < 0 && !(_min < 0))
                                {
                                    if (_next == null || CompareVersion(LiveUpdateVersion(_next.Contents), LiveUpdateVersion(_resource.Contents)) < 0)
                                        _next = _resource;
                                }
                            }
                        }
                        break;
                }
            }
            return _next;
        }

        /// <summary>
        /// Returns true only when the installer reports a successful Prepare and Launch has
        /// returned. Updating is raised before Launch, so subscribers hear of the update before the
        /// installer runs.
        /// </summary>
        private bool LaunchLiveUpdateUpdates(PendingResource resource)
        {
            bool _aggiorna = false;
            if (resource != null)
            {
                // This flag is a plain bool with no lock, so it only keeps out calls that arrive
                // after it is set. It is reset after the installer is disposed, also when Prepare
                // or Launch throws.
                if (!_isUpdating)
                {
                    _isUpdating = true;
                    try
                    {
                        if (this.IsLiveUpdate(resource.Contents))
                        {
                            using (LiveUpdateInstaller _installer = new LiveUpdateInstaller(resource))
                            {
                                if (_installer.Prepare())
                                {
                                    this.OnUpdating(this, new LiveUpdateResourceEventArgs(resource));
                                    _installer.Launch();
                                    _aggiorna = true;
                                }
                            }
                        }
                    }
                    finally
                    {
                        _isUpdating = false;
                    }
                }
            }
            return _aggiorna;
        }

        /// <summary>
        /// Unlike Start, none of these steps after the timer is guarded, so an exception reaches
        /// the caller and the later steps do not run. Components are stopped first and then
        /// settings, schedule and storage are written.
        /// </summary>
        public void Stop()
        {
            if (_checkUpdate != null)
            {
                try
                {
                    _checkUpdate.Dispose();
                }
                catch
                {
                }
                _checkUpdate = null;
            }
            foreach (ProductProviderBase _ppb in ProductProviders) _ppb.Stop(this);

            _scheduler.Stop();
            _resourceFinder.Stop();
            _mgr.Stop();
            _settings.Write();
            _scheduler.Write();
            this.Storage.Write();
            _lastAvailableResources = null;
        }

        /// <summary>
        /// Passes the current account settings to the finder, then reports the connection result to
        /// the providers without throwing, and saves the settings.
        /// </summary>
        public void ChangeSettings()
        {
            _resourceFinder.ChangeSettings(this.Settings.Url, this.Settings.Username, this.Settings.Password);
            this.CheckConnection("Impostazioni account");
            _settings.Write();
        }

        public void ChangeProxySettings()
        {
            _resourceFinder.ResetProxySettings();
            _mgr.ResetProxySettings();
            _settings.Write();
        }
        #region Eventi

        /// <summary>
        /// The On methods below always pass this object as the sender, whatever sender they were
        /// given.
        /// </summary>
        public event LiveUpdateResourceEventHandler DownloadProgress;
        public event LiveUpdateResourceEventHandler DownloadComplete;
        public event LiveUpdateResourceEventHandler DownloadAbort;
        public event LiveUpdateResourceEventHandler ResourceRefresh;
        public event LiveUpdateResourceErrorEventHandler ResourceError;
        public event LiveUpdateEventHandler AvailableUpdates;
        public event LiveUpdateResourceEventHandler Updating;

        protected void OnResourceRefresh(object sender, LiveUpdateResourceEventArgs e)
        {
            if (ResourceRefresh != null) ResourceRefresh(this, e);
        }

        protected void OnResourceError(object sender, LiveUpdateResourceErrorEventArgs e)
        {
            if (ResourceError != null) ResourceError(this, e);
        }

        protected void OnUpdating(object sender, LiveUpdateResourceEventArgs e)
        {
            if (Updating != null) Updating(this, e);
        }

        protected void OnAvailableUpdates(object sender, LiveUpdateEventArgs e)
        {
            if (AvailableUpdates != null) AvailableUpdates(this, e);
        }

        protected void OnDownloadComplete(object sender, LiveUpdateResourceEventArgs e)
        {
            if (DownloadComplete != null) DownloadComplete(this, e);
        }

        protected void OnDownloadAbort(object sender, LiveUpdateResourceEventArgs e)
        {
            if (DownloadAbort != null) DownloadAbort(this, e);
        }

        protected void OnDownloadProgress(object sender, LiveUpdateResourceEventArgs e)
        {
            if (DownloadProgress != null) DownloadProgress(this, e);
        }

        /// <summary>
        /// The job id is used as the resource id. The resource is passed on as found, with no
        /// check, so it is null when Status has no matching entry.
        /// </summary>
        private void _mgr_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            this.OnDownloadProgress(this, new LiveUpdateResourceEventArgs(this.AvailableResources[e.Job.Id]));
        }

        private void _resourceFinder_Error(object sender, ResourceFinderErrorEventArgs e)
        {
        }

        /// <summary>
        /// A resource is "previously available" when it was pending in Status and had not yet
        /// reached Storage. Both lists are then rebuilt from the finder's result, skipping anything
        /// already downloaded or already added. Only entries not pending before go into
        /// LastAvailableResources. For example, with A and B pending and B since downloaded, a
        /// result of A, B and C gives a Status of A and C, and LastAvailableResources holds only C.
        /// </summary>
        private void _resourceFinder_AvailableUpdates(object sender, ResourceFinderEventArgs e)
        {
            this.Storage.Refresh();
            PendingResourceCollection _previouslyAvailable = new PendingResourceCollection();
            foreach (PendingResource _r in this.AvailableResources)
            {
                if (this.Storage.Resources[_r.Id] == null) _previouslyAvailable.Add(_r);
            }

            this.LastAvailableResources.Clear();
            this.AvailableResources.Clear();
            // verifico i nuovi 
            foreach (PendingResource _resource in e.ResourceFinder.Resources)
            {
                try
                {
                    if (this.Status.Resources[_resource.Id] == null && this.Storage.Resources[_resource.Id] == null)
                    {
                        DownloadableResource _new =
                            new DownloadableResource(this, _resource);

                        this.Status.Resources.Add(_new);
                        if (_previouslyAvailable[_resource.Id] == null) this.LastAvailableResources.Add(_new);
                    }
                }
                catch
                {
                }
            }
            this.Status.Write();
            this.OnAvailableUpdates(this, new LiveUpdateEventArgs());
        }

        /// <summary>
        /// The first access reads status.config from the assembly folder and replaces each entry
        /// with a DownloadableResource wrapper. The wrappers are built in a separate collection
        /// first, because the list cannot be changed while it is being enumerated.
        /// </summary>
        public Status Status
        {
            get
            {
                if (_status == null)
                {
                    _status = Status.Read(AppPath("status.config"));
                    _status.SetStorage(this.Storage);
                    PendingResourceCollection _pcol = new PendingResourceCollection(this.Storage);
                    foreach (PendingResource _r in _status.Resources)
                        _pcol.Add(new DownloadableResource(this, _r));
                    _status.Resources.Clear();
                    foreach (PendingResource _r in _pcol)
                        _status.Resources.Add(_r);
                }
                return _status;
            }
        }

        /// <summary>
        /// The error, refresh and abort events are forwarded only when the job's id matches a
        /// resource in Status. Otherwise they are dropped.
        /// </summary>
        private void _mgr_Error(object sender, DownloadErrorEventArgs e)
        {
            if (AvailableResources[e.Job.Id] != null)
                this.OnResourceError(this, new LiveUpdateResourceErrorEventArgs(AvailableResources[e.Job.Id], e.Message));
        }

        private void _mgr_Refresh(object sender, DownloadEventArgs e)
        {
            if (AvailableResources[e.Job.Id] != null)
                this.OnResourceRefresh(this, new LiveUpdateResourceEventArgs(AvailableResources[e.Job.Id]));
        }

        /// <summary>
        /// Moves a finished download from Status into Storage and writes both. Whether it can be
        /// installed comes from MakeInstallable. A self-update is launched only if NextUpdate,
        /// which requires CanInstall, picks this very resource, so with MakeInstallable off nothing
        /// is run here. Storage is cleaned only when the settings ask for it. DownloadComplete is
        /// raised last, after any launch.
        /// </summary>
        private void _mgr_DownloadComplete(object sender, DownloadEventArgs e)
        {
            PendingResource _resource = AvailableResources[e.Job.Id];
            if (_resource != null)
            {
                switch (_resource.Type)
                {
                    case PendingResourceTypes.Installation:
                    case PendingResourceTypes.Update:
                        this._resourceFinder.UpdateResource(_resource);
                        break;
                }

                _resource.CanInstall = this.Settings.MakeInstallable;
                Storage.Resources.Add(_resource);
                Storage.Write();
                Status.Resources.Remove(_resource.Id);
                Status.Write();

                switch (_resource.Type)
                {
                    case PendingResourceTypes.Installation:
                    case PendingResourceTypes.Update:
                        if (this.IsLiveUpdate(_resource.Contents) && this.NextUpdate(Version) == _resource) this.LaunchLiveUpdateUpdates(_resource);
                        if (this.Settings.StorageCleanAfterDownload)
                            this.Storage.Clean();
                        break;
                }

                this.OnDownloadComplete(this, new LiveUpdateResourceEventArgs(_resource));
            }
        }
        
        private void _mgr_DownloadAbort(object sender, DownloadEventArgs e)
        {
            if (AvailableResources[e.Job.Id] != null)
                this.OnDownloadAbort(this, new LiveUpdateResourceEventArgs(AvailableResources[e.Job.Id]));
        }

        #endregion
    }

    /// <summary>
    /// The internal constructor means only this assembly creates these arguments. AvailableUpdates
    /// carries no data, and listeners read the manager's collections instead.
    /// </summary>
    public class LiveUpdateEventArgs : EventArgs
    {
        internal LiveUpdateEventArgs()
        {
        }
    }

    /// <summary>
    /// The resource can be null when DownloadProgress fires for a job with no matching entry.
    /// </summary>
    public class LiveUpdateResourceEventArgs: LiveUpdateEventArgs
    {
        private PendingResource _resource = null;
        internal LiveUpdateResourceEventArgs(PendingResource resource)
        {
            this._resource = resource;
        }
        public PendingResource Resource
        {
            get { return _resource; }
        }
    }

    /// <summary>
    /// Describes the updater itself as a product with one line and one module. Its module version
    /// is LiveUpdateManager.Version. Its lifecycle methods do nothing and it has no installer.
    /// Initialize always installs it before any provider from the client provider.
    /// </summary>
    public class LiveUpdateProductProvider : ProductProviderBase
    {
        public LiveUpdateProductProvider()
        {
        }


        public override string Name
        {
            get { return "LiveUpdate"; }
        }

        public override string Description
        {
            get { return "Gartevia Live Update"; }
        }

        public override ProductInformation GetInformation()
        {
            ProductInformation _product = new ProductInformation();
            _product.Name = this.Name;
            _product.Description = this.Description;

            ProductLine _productline = new ProductLine();
            _productline.Name = "SoluzioniIT";
            _productline.Description = "Soluzioni IT";

            Module _module = new Module();
            _module.Name = "LIVEUPDATE";
            _module.Description = "LiveUpdate Gartevia";
            _module.Version = LiveUpdateManager.Version;

            _productline.Modules.Add(_module);
            _product.ProductLines.Add(_productline);
            return _product;
        }

        protected override void OnSettingOptions()
        {
        }

        public override void SetStorage(string path)
        {
        }
        public override void Start(ILiveUpdateManager update)
        {
        }

        public override void Stop(ILiveUpdateManager update)
        {
        }

        public override ProductInstallerBase Installer
        {
            get { return null; }
        }
    }

}
