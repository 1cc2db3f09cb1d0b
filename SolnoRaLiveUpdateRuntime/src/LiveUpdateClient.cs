/*
 * Connects to a live-update server and keeps that connection alive. It sends typed requests as
 * XML-serialized DataStream commands and turns the server's replies into local state and events.
 * Connect stores the host and port, starts a ListeningClient that reports back through a shared
 * ClientNotifier, and arms a one-minute reconnect timer. Once the link is up, SetConnected starts
 * a loop that resends client info every ten seconds until the server confirms authentication.
 * ClientNotifier.ReceivingData deserializes each incoming command, writes it into ServerState and
 * raises the matching event. LiveUpdateInstaller copies or extracts a downloaded package into a
 * temporary folder and launches the executable it finds.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Reflection;

using System.Threading;

using SolnoRa.Net;
using System.Xml.Serialization;
using System.Diagnostics;
using SolnoRa.Common;
using SolnoRa.Runtime.Services.Schedulation;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.Diagnostics;

namespace SolnoRa.LiveUpdate.Runtime {
	/// <summary>
	/// Component that owns the connection, the timers and the product provider collection. Both
	/// constructors put the built-in LiveUpdateProductProvider into the collection first, then
	/// append the providers declared in provider.config next to this assembly.
	/// </summary>
	public class LiveUpdateClient : System.ComponentModel.Component {
		/// <summary>
		/// Every event is raised synchronously by the internal On* methods below. Handlers for
		/// server notifications run on whichever thread delivers the ClientNotifier callbacks.
		/// </summary>
		public event LiveUpdateClientEventHandler Connected = null;
		public event LiveUpdateClientEventHandler Disconnected = null;
		public event LiveUpdateClientEventHandler Update = null;
		public event LiveUpdateClientEventHandler InstalledResourcesUpdate = null;
		public event LiveUpdateClientResourceEventHandler DownloadComplete = null;
		public event LiveUpdateClientResourceEventHandler DownloadError = null;
		public event LiveUpdateClientResourcesEventHandler NewResources = null;
		public event LiveUpdateClientResourceEventHandler ResourceUpdate = null;
		public event LiveUpdateClientResourceEventHandler ServerUpdate = null;
		public event LiveUpdateClientTaskEventHandler TaskComplete = null;
		public event LiveUpdateClientTaskEventHandler TaskError = null;
		public event LiveUpdateClientRequestEventHandler RequestUpdate = null;
		public event LiveUpdateClientErrorEventHandler Error = null;
		public event LiveUpdateClientDiagnosticEventHandler DiagnosticReport = null;

		/// <summary> 
		/// Variabile di progettazione necessaria.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Bridge shared with each ListeningClient created by ConnectClient; outgoing Request calls
		/// also go through it.
		/// </summary>
		private ClientNotifier _notifier = null;
		/// <summary>
		/// Changed only by SetConnected, which the notifier calls on connect and disconnect;
		/// try_connection reads it to decide whether to rebuild the link.
		/// </summary>
		private bool _isConnected = false;
		/// <summary>
		/// While true and connected, TryAuthenticating keeps resending client info;
		/// notify::authenticated or notify::mustupdate clears it.
		/// </summary>
		private bool _authenticating = false;
		/// <summary>
		/// Reconnect timer with a 60 s period, created by Connect and disposed by Disconnect.
		/// </summary>
		private Timer _tryConnecting = null;
		/// <summary>
		/// Authentication resend timer, created by SetConnected(true) and disposed by
		/// TryAuthenticating once the loop ends.
		/// </summary>
		private Timer _timer = null;
		private ProductProviderCollection _products = null;
		private LiveUpdateProviderDefinition _providerdef = null;
		private LiveUpdateClientProvider _liveupdateClientProvider = null;


		/// <summary>
		/// Internal so ClientNotifier can replace it wholesale on get::serverstate; ConnectClient
		/// resets it to an empty instance on every connection.
		/// </summary>
		internal ServerState _serverState = null;
		/// <summary>
		/// Null until ConnectClient runs and again after DisconnectClient.
		/// </summary>
		internal ListeningClient _client = null;
		private string _hostname = string.Empty;
		private int _port = 0;

		/// <summary>
		/// Designer constructor; registers with the container, then builds the provider collection
		/// exactly like the parameterless one, but also keeps the configured provider object in
		/// _liveupdateClientProvider.
		/// </summary>
		public LiveUpdateClient(IContainer container) {
			///
			/// Necessario per il supporto di Progettazione Windows.Forms
			///
			container.Add(this);
			InitializeComponent();

			_serverState = new ServerState();
			_notifier = new ClientNotifier(this);
			// crea collezione dei provider per prodotto
			_products = new ProductProviderCollection();

			// crea provider interno del prodotto
			_products.Add(new LiveUpdateProductProvider());
			// carica definizione provider configurati
			_providerdef = LiveUpdateProviderDefinition.Read(AppPath(@"provider.config"));
			// legge collezione provider configurati
			_liveupdateClientProvider = _providerdef.CreateProvider(AppPath(), "");
			// aggiunge i provider alla collezione dei provider generale
			foreach(ProductProviderBase provider in _liveupdateClientProvider.Providers)
				_products.Add(provider);
		}

		/// <summary>
		/// Same setup as the container constructor, except that the configured provider object is
		/// held only in a local, so _liveupdateClientProvider stays null.
		/// </summary>
		public LiveUpdateClient() {
			InitializeComponent();

			_serverState = new ServerState();
			_notifier = new ClientNotifier(this);
			// crea collezione dei provider per prodotto
			_products = new ProductProviderCollection();

			// crea provider interno del prodotto
			_products.Add(new LiveUpdateProductProvider());
			// carica definizione provider configurati
			_providerdef = LiveUpdateProviderDefinition.Read(AppPath(@"provider.config"));
			// legge collezione provider configurati
			LiveUpdateClientProvider clientProvider = _providerdef.CreateProvider(AppPath(), string.Empty);
			// aggiunge i provider alla collezione dei provider generale
			foreach(ProductProviderBase provider in clientProvider.Providers)
				_products.Add(provider);
		}

		/// <summary>
		/// Restitisce il path completo del client di LiveUpdate.
		/// </summary>
		/// <returns>puntatore a stringa col path</returns>
		public String AppPath() {
			// Combining with an empty string yields the assembly directory itself.
			return AppPath(string.Empty);
		}

		/// <summary>
		/// Restitisce il path completo del client di LiveUpdate.
		/// </summary>
		/// <returns>puntatore a stringa col path</returns>
		public String AppPath(string path) {
			// Uses the location of the assembly holding this class, so for an assembly at
			// C:\App\lib\x.dll, AppPath("provider.config") gives C:\App\lib\provider.config.
			String pth = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

			return System.IO.Path.Combine(pth, path);
		}

		/// <summary>
		/// Reconnect timer callback; it rebuilds the client only when not connected, and a failed
		/// attempt is swallowed so the next tick simply tries again.
		/// </summary>
		private void try_connection(object state) {
			if (!IsConnected) {
				try {
					DisconnectClient();
					ConnectClient();
				}
				catch {}
			}
			// ripeto il ciclo ogni minuto
			try {
				// Re-arms with a 60 s due time and period; the null check covers Disconnect having
				// already cleared the field.
				if (_tryConnecting != null)
					_tryConnecting.Change(60000, 60000);
			}
			catch {}
		}

		/// <summary>
		/// Stops any previous client first so only one ListeningClient is live. It then starts with
		/// a fresh ServerState, so data from an earlier session is gone until the server sends it
		/// again.
		/// </summary>
		private void ConnectClient() {
			DisconnectClient();

			_serverState = new ServerState();
			_client = new ListeningClient(_notifier, _hostname, _port);
			_client.Start();
		}

		/// <summary>
		/// The fields are stored before ConnectClient because it and try_connection both read them.
		/// The old timer is disposed so only one retry loop runs, and the first retry fires 60 s
		/// later.
		/// </summary>
		public void Connect(string hostname, int port) {
			_hostname = hostname;
			_port = port;
			ConnectClient();
			if (_tryConnecting != null)
				_tryConnecting.Dispose();
			_tryConnecting = new Timer(new TimerCallback(try_connection), null, 60000, 60000);
		}

		/// <summary>
		/// With no client, Stop throws and the empty catch absorbs it, so this can be called when
		/// nothing is connected; the field is always nulled afterwards.
		/// </summary>
		private void DisconnectClient() {
			try {
				_client.Stop();
			}
			catch {}
			finally {
				_client = null;
			}
		}

		/// <summary>
		/// Stops both timers before the client so neither callback can restart a connection after
		/// it is torn down.
		/// </summary>
		public void Disconnect() {
			if(_timer != null) {
				try {
					_timer.Dispose();
				}
				catch {}
				_timer = null;
			}
			if(_tryConnecting != null) {
				try {
					_tryConnecting.Dispose();
				}
				catch {}
				_tryConnecting = null;
			}
			DisconnectClient();
		}

		/// <summary>
		/// True only when a provider is registered under resource.Contents.Name, it has an
		/// installer and that installer reports CanInstall; unlike Install, it does not call
		/// CheckInstall first.
		/// </summary>
		public bool CanInstall(PendingResource resource) {
			bool ok = false;

			ProductProviderBase provider = ProductProviders[resource.Contents.Name];
			if(provider != null) {
				ProductInstallerBase installer = provider.Installer;
				if(installer != null) {
					if(installer.CanInstall)
						ok = true;
				}
			}
			return ok;
		}

		/// <summary>
		/// Calls CheckInstall before reading CanInstall, wraps the single resource in a collection
		/// bound to the current storage, and returns true only when the installer's Launch does.
		/// </summary>
		public bool Install(PendingResource resource) {
			bool ok = false;

			ProductProviderBase provider = ProductProviders[resource.Contents.Name];
			if(provider != null) {
				ProductInstallerBase installer = provider.Installer;
				if(installer != null) {
					installer.CheckInstall();
					if(installer.CanInstall) {
						PendingResourceCollection pendigs = new PendingResourceCollection(GetStorage());
						pendigs.Add(resource);
						if(installer.Launch(pendigs)) {
							ok = true;
						}

					}
				}
			}
			return ok;
		}

		/// <summary>
		/// Needs ServerState.Settings already filled in by the server, through get::serverstate or
		/// get::settings, to know NetworkStoragePath.
		/// </summary>
		public Storage GetStorage() {
			return Storage.Read(System.IO.Path.Combine(this.ServerState.Settings.NetworkStoragePath, "storage.config"));
		}

		public ProductProviderCollection ProductProviders {
			get { return _products; }
		}

		public bool Authenticating {
			get { return _authenticating; }
		}

		internal void SetAuthenticating(bool value) {
			_authenticating = value;
		}

		public string Hostname {
			get { return _hostname; }
		}

		public int Port {
			get { return _port; }	
		}

		public ServerState ServerState {
			get { return _serverState; }
		}

		public bool IsConnected {
			get { return _isConnected; }
		}

		internal ListeningClient Client {
			get { return _client; }
		}

		/// <summary>
		/// On connect, a due time and period of 0 make the timer fire once at once;
		/// TryAuthenticating then switches it to a 10 s repeat.
		/// </summary>
		internal void SetConnected(bool connected) {
			_isConnected = connected;
			if(_isConnected) {
				_authenticating = true;
				if(_timer != null)
					_timer.Dispose();
				_timer = new Timer(new TimerCallback(TryAuthenticating), null, 0, 0);
				OnConnected(new LiveUpdateClientEventArgs());
			}
			else {
				OnDisconnected(new LiveUpdateClientEventArgs());
			}
		}

		/// <summary>
		/// Repeats every 10 s while connected and authenticating; otherwise it disposes the timer,
		/// which ends the loop until the next connect.
		/// </summary>
		private void TryAuthenticating(object state) {
			if(_isConnected && _authenticating) {
				try {
					// The client info is sent as XML text built by ObjectToString.
					_notifier.Send(new DataStream("set::clientinfo", _notifier.ObjectToString(CreateClientInfo())));
					if(_timer != null)
						_timer.Change(10000, 10000);
				}
				catch {}
			}
			else {
				try {
					if(_timer != null) {
						_timer.Dispose();
						_timer = null;
					}
				}
				catch {}
			}
		}

		/// <summary>
		/// Only the version is filled in.
		/// </summary>
		private ClientInfo CreateClientInfo() {
			ClientInfo info = new ClientInfo();
			info.Version = LiveUpdateManager.Version;
			return info;
		}

		/// <summary>
		/// Each Request overload maps an enum value to a command string with an XML payload, and
		/// unlisted values send nothing. Answers arrive later through ReceivingData; for example,
		/// Refresh gets a get::serverstate reply that replaces ServerState and raises Update.
		/// </summary>
		public void Request(RequestActions action) {
			switch(action) {
				case RequestActions.Refresh:
					_notifier.Send(new DataStream("get::serverstate", ""));
					break;
				case RequestActions.Diagnostic:
					_notifier.Send(new DataStream("diagnostic", ""));
					break;
				case RequestActions.RefreshInstalledResources:
					_notifier.Send(new DataStream("get::installedresources", ""));
					break;
			}
		}

		/// <summary>
		/// Only Set is handled; the section travels as XML.
		/// </summary>
		public void Request(Section section, SectionsRequests request) {
			switch(request) {
				case SectionsRequests.Set:
					_notifier.Send(new DataStream("set::provideroptions", _notifier.ObjectToString(section)));
					break;
			}
		}

		public void Request(Settings settings, SettingsRequests request) {
			switch(request) {
				case SettingsRequests.Set:
					_notifier.Send(new DataStream("set::settings", _notifier.ObjectToString(settings)));
					break;
			}
		}
		
		/// <summary>
		/// Set and Execute send the same serialized task under different commands; the result comes
		/// back as get::task or notify::taskerror.
		/// </summary>
		public void Request(Task task, TaskRequests request) {
			switch(request) {
				case TaskRequests.Set:
					_notifier.Send(new DataStream("set::task", _notifier.ObjectToString(task)));
					break;
				case TaskRequests.Execute:
					_notifier.Send(new DataStream("exec::task", _notifier.ObjectToString(task)));
					break;
			}
		}

		/// <summary>
		/// Each resource action sends the whole serialized resource; the server answers with
		/// notify::resource, download or serverupdate notifications.
		/// </summary>
		public void Request(PendingResource resource, ResourceRequests request) {
			switch(request) {
				case ResourceRequests.Set:					
					_notifier.Send(new DataStream("set::resource", _notifier.ObjectToString(resource)));
					break;
				case ResourceRequests.Abort:
					_notifier.Send(new DataStream("exec::abort_download", _notifier.ObjectToString(resource)));
					break;
				case ResourceRequests.Suspend:
					_notifier.Send(new DataStream("exec::suspend_download", _notifier.ObjectToString(resource)));
					break;
				case ResourceRequests.Download:
					_notifier.Send(new DataStream("exec::download", _notifier.ObjectToString(resource)));
					break;
				case ResourceRequests.Delete:
					_notifier.Send(new DataStream("exec::delete", _notifier.ObjectToString(resource)));
					break;
			}
		}

		/// <summary> 
		/// Liberare le risorse in uso.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Disconnect stops the timers and the client before the designer components are
			// disposed.
			if(disposing) {
				Disconnect();
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Methods Events
		internal void OnConnected(LiveUpdateClientEventArgs e) {
			if(Connected != null)
				Connected(this, e);
		}

		internal void OnDisconnected(LiveUpdateClientEventArgs e) {
			if(Disconnected != null)
				Disconnected(this, e);
		}

		/// <summary>
		/// Pushes each provider's option section from the current settings into that provider
		/// before raising Update, so handlers see providers already configured. A missing section
		/// or a failing SetOptions skips only that provider.
		/// </summary>
		internal void OnUpdate(LiveUpdateClientEventArgs e) {
			foreach(ProductProviderBase provider in ProductProviders) {
				try {
					provider.SetOptions(this.ServerState.Settings.ProviderSections[provider.Name]);
				}
				catch {}
			}
			if(Update != null)
				Update(this, e);
		}

		internal void OnTaskError(LiveUpdateClientTaskEventArgs e) {
			if(TaskError != null)
				TaskError(this, e);
		}

		internal void OnTaskComplete(LiveUpdateClientTaskEventArgs e) {
			if(TaskComplete != null)
				TaskComplete(this, e);
		}

		internal void OnDownloadError(LiveUpdateClientResourceEventArgs e) {
			if(DownloadError != null)
				DownloadError(this, e);
		}

		internal void OnDownloadComplete(LiveUpdateClientResourceEventArgs e) {
			if(DownloadComplete != null)
				DownloadComplete(this, e);
		}

		internal void OnResourceUpdate(LiveUpdateClientResourceEventArgs e) {
			if(ResourceUpdate != null)
				ResourceUpdate(this, e);
		}

		internal void OnRequestUpdate(LiveUpdateClientRequestEventArgs e) {
			if(RequestUpdate != null)
				RequestUpdate(this, e);
		}

		internal void OnNewResources(LiveUpdateClientResourcesEventArgs e) {
			if(NewResources != null)
				NewResources(this, e);
		}

		internal void OnDiagnosticReport(LiveUpdateClientDiagnosticEventArgs e) {
			if(DiagnosticReport != null)
				DiagnosticReport(this, e);
		}

		internal void OnError(LiveUpdateClientErrorEventArgs e) {
			if(Error != null)
				Error(this, e);
		}

		internal void OnServerUpdate(PendingResource resource) {
			if(ServerUpdate != null)
				ServerUpdate(this, new LiveUpdateClientResourceEventArgs(resource));
		}

		internal void OnInstalledResourcesUpdate() {
			if(InstalledResourcesUpdate != null)
				InstalledResourcesUpdate(this, new LiveUpdateClientEventArgs());
		}

		/// <summary>
		/// Raises RequestUpdate first with Cancel false, and any handler can set Cancel to stop the
		/// install. Preparation or launch failures are reported through the Error event instead of
		/// being thrown.
		/// </summary>
		internal void OnMustUpdate(PendingResource resource) {
			LiveUpdateClientRequestEventArgs e = new LiveUpdateClientRequestEventArgs();
			OnRequestUpdate(e);
			if(!e.Cancel) {
				try {
					// imposta la risorsa per l'installazione
					resource.UseNetwork = true;
					// avvia il processo di installazione dell'aggiornamento
					using(LiveUpdateInstaller install = new LiveUpdateInstaller(resource)) {
						if(install.Prepare()) {
							install.Launch();
						}
						else
							// ERRORE: errore non specificato
							OnError(new LiveUpdateClientErrorEventArgs("Si è verificato un errore non specificato in fase di preparazione all\'installazione dell'aggiornamento."));
					}
				}
				catch(Exception ex) {
					// ERRORE: durante l'installazione dell'aggiornamento
					OnError(new LiveUpdateClientErrorEventArgs("Si è verificato un errore in fase di installazione dell\'aggiornamento.\r\nErrore: " + ex.Message));
				}
			}
		}

		#endregion

		/// <summary> 
		/// Metodo necessario per il supporto della finestra di progettazione. Non modificare 
		/// il contenuto del metodo con l'editor di codice.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
	}

	/// <summary>
	/// Base arguments for the client events; carries no data.
	/// </summary>
	public class LiveUpdateClientEventArgs : EventArgs {
		public LiveUpdateClientEventArgs() {}
	}

	/// <summary>
	/// Carries the report deserialized from a diagnostic reply.
	/// </summary>
	public class LiveUpdateClientDiagnosticEventArgs : EventArgs {
		private TestingServiceReport _report = null;

		public LiveUpdateClientDiagnosticEventArgs(TestingServiceReport report) {
			_report = report;
		}

		/// <summary>
		/// Proprietà Report di tipo TestingServiceReport in sola lettura
		/// </summary>
		public TestingServiceReport Report {
			get { return _report; }
		}
	}

	/// <summary>
	/// Error text passed to the Error event, either from the server or built by OnMustUpdate.
	/// </summary>
	public class LiveUpdateClientErrorEventArgs : LiveUpdateClientEventArgs {
		private string _message = string.Empty;

		public LiveUpdateClientErrorEventArgs(string message) {
			_message = message;
		}

		/// <summary>
		/// Property Message get/set of type string
		/// </summary>
		public string Message {
			get { return _message; }
			set { _message = value; }
		}
	}

	/// <summary>
	/// Task returned by the server in get::task or notify::taskerror.
	/// </summary>
	public class LiveUpdateClientTaskEventArgs : LiveUpdateClientEventArgs {
		private Task _task = null;

		public LiveUpdateClientTaskEventArgs(Task task) {
			_task = task;
		}

		/// <summary>
		/// Property Task get/set of type Task
		/// </summary>
		public Task Task {
			get { return _task; }
			set { _task = value; }
		}
	}

	/// <summary>
	/// OnMustUpdate reads Cancel after all handlers have run.
	/// </summary>
	public class LiveUpdateClientRequestEventArgs : LiveUpdateClientEventArgs {
		private bool _cancel = false;

		public LiveUpdateClientRequestEventArgs() {}

		public bool Cancel {
			get { return _cancel; }
			set { _cancel = value; }
		}
	}

	public class LiveUpdateClientResourcesEventArgs : LiveUpdateClientEventArgs {
		private PendingResourceCollection _resources = null;

		public LiveUpdateClientResourcesEventArgs(PendingResourceCollection resources) {
			_resources = resources;
		}

		public PendingResourceCollection Resources {
			get { return _resources; }
		}
	}

	public class LiveUpdateClientResourceEventArgs : LiveUpdateClientEventArgs {
		private PendingResource _resource = null;

		public LiveUpdateClientResourceEventArgs(PendingResource resource) {
			_resource = resource;
		}

		public PendingResource Resource {
			get { return _resource; }
		}
	}

	/// <summary>
	/// IClientNotifier given to each ListeningClient; it turns connection callbacks and received
	/// commands into calls on the owning LiveUpdateClient.
	/// </summary>
	class ClientNotifier : IClientNotifier {
		private LiveUpdateClient _client = null;
		/// <summary>
		/// Returned by SyncObject; nothing in this class locks on it.
		/// </summary>
		private object _syncObject = null;

		public ClientNotifier(LiveUpdateClient client) {
			_syncObject = new object();
			_client = client;
		}

		public object SyncObject() {
			return _syncObject;
		}

		/// <summary>
		/// Writes the text into a memory stream as UTF-8, rewinds it and deserializes from a
		/// reader. On failure it writes the message to debug output and returns null, which every
		/// caller treats as "ignore this message".
		/// </summary>
		private object ObjectFromStream(System.Type type, string data) {
			object item = null;
			try {
				XmlSerializer serial = new XmlSerializer(type);
				using(System.IO.MemoryStream stream = new MemoryStream()) {
					System.IO.StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.UTF8);
					sw.Write(data);
					sw.Flush();
					stream.Seek(0, System.IO.SeekOrigin.Begin);
					System.IO.StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8);
					item = serial.Deserialize(sr);
				}
			}
			catch(Exception e) {
				Debug.WriteLine(e.Message);
			}
			return item;
		}

		/// <summary>
		/// Dispatches on the command name. Unknown commands are ignored, and any exception in a
		/// handler is swallowed so it never reaches the ListeningClient.
		/// </summary>
		public void ReceivingData(ListeningClient client, DataStream data) {
			try {
				object inobj = null;
				switch(data.Command) {
					case "diagnostic":
						TestingServiceReport report = null;
						// A payload starting with "failed" is passed on as error text unchanged;
						// otherwise it must deserialize as a report.
						if(data.Data.StartsWith("failed"))
							_client.OnError(new LiveUpdateClientErrorEventArgs(data.Data));
						else if( (report = (ObjectFromStream(typeof(TestingServiceReport), data.Data) as TestingServiceReport)) != null)
							_client.OnDiagnosticReport(new LiveUpdateClientDiagnosticEventArgs(report));
						break;
					// Only the Id of the payload is used; the local StorageResources entry with
					// that Id is cloned into a storage-bound collection, and nothing is raised if
					// the Id is unknown.
					case "notify::serverupdate":
						if( (inobj = ObjectFromStream(typeof(PendingResource), data.Data)) != null) {
							PendingResource resource = _client.ServerState.StorageResources[(inobj as PendingResource).Id];
							if(resource != null) {
								PendingResourceCollection collection = new PendingResourceCollection(_client.GetStorage());
								_client.OnServerUpdate(collection.Add(resource.Clone()));
							}
						}
						break;
					// Clears authenticating first, which stops the client-info loop even when the
					// resource is not found.
					case "notify::mustupdate":
						if( (inobj = ObjectFromStream(typeof(PendingResource), data.Data)) != null) {
							_client.SetAuthenticating(false);
							PendingResource resource = _client.ServerState.StorageResources[(inobj as PendingResource).Id];
							if(resource != null) {
								// Builds the same storage path as GetStorage before handing a
								// clone to OnMustUpdate.
								Storage storage = Storage.Read(System.IO.Path.Combine(_client.ServerState.Settings.NetworkStoragePath, "storage.config"));
								PendingResourceCollection collection = new PendingResourceCollection(storage);
								_client.OnMustUpdate(collection.Add(resource.Clone()));
							}
						}
						break;
					// Download notifications pass the deserialized resource straight to the event.
					case "notify::download_error":
						if( (inobj = ObjectFromStream(typeof(PendingResource), data.Data)) != null)
							_client.OnDownloadError(new LiveUpdateClientResourceEventArgs(inobj as PendingResource));
						break;
					case "notify::download_complete":
						if( (inobj = ObjectFromStream(typeof(PendingResource), data.Data)) != null)
							_client.OnDownloadComplete(new LiveUpdateClientResourceEventArgs(inobj as PendingResource));
						break;
					// Copies the update onto the matching entries in both the available and the
					// storage collections. The event is raised even when the Id matches neither or
					// the copy fails.
					case "notify::resource":
						if( (inobj = ObjectFromStream(typeof(PendingResource), data.Data)) != null) {
							try {
								if(_client.ServerState.AvailableResources[(inobj as PendingResource).Id] != null)
									(inobj as PendingResource).CopyTo(_client.ServerState.AvailableResources[(inobj as PendingResource).Id]);
								if(_client.ServerState.StorageResources[(inobj as PendingResource).Id] != null)
									(inobj as PendingResource).CopyTo(_client.ServerState.StorageResources[(inobj as PendingResource).Id]);
							}
							catch {}
							_client.OnResourceUpdate(new LiveUpdateClientResourceEventArgs(inobj as PendingResource));
						}
						break;
					// The loop stops on the next timer tick after this.
					case "notify::authenticated":
						_client.SetAuthenticating(false);
						break;
					case "get::lastupdates":
						if( (inobj = ObjectFromStream(typeof(PendingResourceCollection), data.Data)) != null) {
							_client.OnNewResources(new LiveUpdateClientResourcesEventArgs(inobj as PendingResourceCollection));
						}
						break;
					case "notify::taskerror":
						if( (inobj = ObjectFromStream(typeof(Task), data.Data)) != null) {
							_client.OnTaskError(new LiveUpdateClientTaskEventArgs(inobj as Task));
						}
						break;
					case "get::task":
						if( (inobj = ObjectFromStream(typeof(Task), data.Data)) != null) {
							_client.OnTaskComplete(new LiveUpdateClientTaskEventArgs(inobj as Task));
						}
						break;
					// The get::storage, get::status, get::provideroptions, get::settings and
					// get::tasks branches each replace one part of ServerState, then call OnUpdate
					// so providers are reconfigured.
					case "get::storage":
						if( (inobj = ObjectFromStream(typeof(PendingResourceCollection), data.Data)) != null) {
							_client.ServerState.StorageResources = inobj as PendingResourceCollection;
							_client.OnUpdate(new LiveUpdateClientEventArgs());
						}
						break;
					case "get::status":
						if( (inobj = ObjectFromStream(typeof(PendingResourceCollection), data.Data)) != null) {
							_client.ServerState.AvailableResources = inobj as PendingResourceCollection;
							_client.OnUpdate(new LiveUpdateClientEventArgs());
						}
						break;
					case "get::provideroptions":
						if( (inobj = ObjectFromStream(typeof(Section), data.Data)) != null) {
							// Stores or replaces the section under its own Name.
							_client.ServerState.Settings.ProviderSections[(inobj as Section).Name] = inobj as Section;
							_client.OnUpdate(new LiveUpdateClientEventArgs());
						}
						break;
					case "get::settings":
						if( (inobj = ObjectFromStream(typeof(Settings), data.Data)) != null) {
							_client.ServerState.Settings = inobj as Settings;
							_client.OnUpdate(new LiveUpdateClientEventArgs());
						}
						break;
					case "get::tasks":
						if( (inobj = ObjectFromStream(typeof(TaskCollection), data.Data)) != null) {
							_client.ServerState.Tasks = inobj as TaskCollection;
							_client.OnUpdate(new LiveUpdateClientEventArgs());
						}
						break;
					// Replaces the whole state through the internal field, since the ServerState
					// property has no setter.
					case "get::serverstate":
						if( (inobj = ObjectFromStream(typeof(ServerState), data.Data)) != null) {
							_client._serverState = inobj as ServerState;
							_client.OnUpdate(new LiveUpdateClientEventArgs());
						}
						break;
					// Raises InstalledResourcesUpdate instead of Update, so provider options are
					// not reapplied.
					case "get::installedresources":
						if( (inobj = ObjectFromStream(typeof(PendingResourceCollection), data.Data)) != null) {
							_client._serverState.InstalledResources = inobj as PendingResourceCollection;
							_client.OnInstalledResourcesUpdate();
						}
						break;
				}
			}
			catch {}
		}

		/// <summary>
		/// Rejected data is ignored.
		/// </summary>
		public void RejectingData(ListeningClient client, DataStream data) {
		}

		public void Connected(ListeningClient client) {
			_client.SetConnected(true);
		}

		public void Disconnected(ListeningClient client) {
			_client.SetConnected(false);
		}

		/// <summary>
		/// Failures, including having no client, are swallowed, so the Request methods do not throw
		/// while disconnected.
		/// </summary>
		public void Send(DataStream data) {
			try {
				_client.Client.Send(data);
			}
			catch {}
		}

		/// <summary>
		/// Serializes to a memory stream, rewinds it and reads it back as UTF-8, returning an empty
		/// string on failure; a null item throws because GetType runs before the try.
		/// </summary>
		public string ObjectToString(object item) {
			string data = string.Empty;
			System.Type type = item.GetType();
			try {
				XmlSerializer serial = new XmlSerializer(type);
				using(System.IO.MemoryStream stream = new MemoryStream()) {
					serial.Serialize(stream, item);
					stream.Seek(0, System.IO.SeekOrigin.Begin);
					using(System.IO.StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8)) {
						data = sr.ReadToEnd();
					}
				}
			}
			catch {}
			return data;
		}
	}

	/// <summary>
	/// Prepares a pending resource for running and launches it. Prepare must succeed before Launch
	/// has a path to run, and Dispose does nothing.
	/// </summary>
	public class LiveUpdateInstaller : IDisposable {
		private PendingResource _resource = null;
		private string _preparedFullpath = string.Empty;

		/// <summary>
		/// Wiping the temp folder here means each installer starts from an empty folder, removing
		/// packages prepared earlier.
		/// </summary>
		public LiveUpdateInstaller(PendingResource resource) {
			CleanTempDirectory();
			_resource = resource;
		}

		public string PreparedFullpath {
			get { return _preparedFullpath; }
		}

		/// <summary>
		/// Does nothing when the file is missing, and it releases the Process handle at once
		/// without waiting for the process to exit.
		/// </summary>
		public void Launch(string path, string arguments) {
			try {
				if(File.Exists(path)) {
					ProcessStartInfo info = new ProcessStartInfo(path, arguments);
					using(Process pr = Process.Start(info)) {}
				}
			}
			catch {}
		}

		/// <summary>
		/// Runs the prepared file with the fixed argument string. If Prepare did not succeed, the
		/// path is empty, File.Exists is false and nothing starts.
		/// </summary>
		public void Launch() {
			Launch(_preparedFullpath, "$SILENT$");
		}

		/// <summary>
		/// Deletes the whole temp folder recursively; failures such as the folder being absent are
		/// ignored.
		/// </summary>
		private void CleanTempDirectory() {
			try {
				// clean and remove all
				Directory.Delete(LiveUpdateTempDirectory(""), true);
			}
			catch {}
		}

		/// <summary>
		/// An empty path gives the fixed temp folder itself; a GUID string gives a fresh subfolder
		/// inside it.
		/// </summary>
		private string LiveUpdateTempDirectory(string path) {
			string destdir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Example Live Update");
			destdir = System.IO.Path.Combine(destdir, path);
			return destdir;
		}

		/// <summary>
		/// Extracts the zip into a new GUID folder and prefers a top-level setup.exe. Otherwise
		/// each top-level .exe overwrites the chosen path, so the last one listed wins; subfolders
		/// are not searched.
		/// </summary>
		private bool Extract() {
			bool ok = false;

			string destdir = LiveUpdateTempDirectory(Guid.NewGuid().ToString());
			try {
				try {
					DirectoryInfo dirinfo = Directory.CreateDirectory(destdir);
					if(dirinfo != null) {
						SolnoRa.Runtime.Compression.Zip.FastZip decompress = new SolnoRa.Runtime.Compression.Zip.FastZip();
						decompress.ExtractZip(_resource.FullPath, destdir, "");
						if(File.Exists(System.IO.Path.Combine(dirinfo.FullName, @"setup.exe"))) {
							_preparedFullpath = System.IO.Path.Combine(dirinfo.FullName, @"setup.exe");
							ok = true;
						}
						else {
							foreach(FileInfo einfo in dirinfo.GetFiles()) {
								// Non-.exe files reach continue and are skipped.
								switch(einfo.Extension.ToLower()) {
									case ".exe":
										break;
									default:
										continue;
								}
								_preparedFullpath = einfo.FullName;
								ok = true;
							}
						}
					}
				}
				catch {}
			}
			finally {
				// Any failure, including finding no executable, wipes the temp folder again.
				if(!ok)
					CleanTempDirectory();
			}
			return ok;
		}

		/// <summary>
		/// True only when the source file exists, its extension is .zip or .exe, and the prepared
		/// file exists afterwards. The extension is lowercased, so "UPDATE.ZIP" is extracted, while
		/// other extensions leave worked false.
		/// </summary>
		public bool Prepare() {
			bool ok = false;
			bool worked = false;

			if(!File.Exists(_resource.FullPath))
				ok = false;
			else {
				FileInfo info = new FileInfo(_resource.FullPath);
				if(info == null)
					ok = false;
				else {
					switch(info.Extension.ToLower()) {
						case ".zip":
							worked = Extract();
							break;
						case ".exe":
							// Nome della directory di destinazione del pacchetto
							try {
								string destdir = LiveUpdateTempDirectory(Guid.NewGuid().ToString());
								DirectoryInfo dirinfo = Directory.CreateDirectory(destdir);
								if(dirinfo != null) {
									// The executable keeps its own name inside the new GUID folder
									// and overwrites any file already there.
									_preparedFullpath = System.IO.Path.Combine(dirinfo.FullName, info.Name);
									info.CopyTo(_preparedFullpath, true);
									worked = true;
								}
							}
							catch {
								// Clearing the path makes a later Launch run nothing.
								_preparedFullpath = string.Empty;
								CleanTempDirectory();
							}
							break;
					}
					if(!worked)
						ok = false;
					else {
						if(!File.Exists(_preparedFullpath))
							ok = false;
						else {
							ok = true;
						}
					}
				}
			}
			return ok;
		}

		#region IDisposable Members

		/// <summary>
		/// Intentionally empty; prepared files stay in the temp folder until the next installer is
		/// constructed.
		/// </summary>
		public void Dispose() {
		}

		#endregion
	}
}
