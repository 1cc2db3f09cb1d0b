/*
 * Looks up available update resources from a remote provider on a scheduled system task. The
 * constructor makes sure that task exists, creating and persisting it with default timing if it is
 * missing. Start, from the None or Stop state, configures the provider's proxy and credentials and
 * registers a ResourceFinderTask on the task. Stop unregisters it and stops the provider. Find
 * sends the installed product information to the provider, keeps the result in Resources, and
 * raises AvailableUpdates, or Error after an empty AvailableUpdates. State moves None/Stop to
 * Running to Stop, and Find switches it to Query only for the length of the request.
 */
using System;
using System.Xml.Serialization;

using SolnoRa.LiveUpdate.Common;
using SolnoRa.Common;
using SolnoRa.Common.Utils;
using SolnoRa.Runtime.Services.Schedulation;
using SolnoRa.Net;

namespace SolnoRa.LiveUpdate.Runtime
{
	internal class ResourceFinder : IDisposable
	{
		#region Evento globale

		public event ResourceFinderEventHandler AvailableUpdates;
		public event ResourceFinderErrorEventHandler Error;
		
		#endregion

		#region Dati soggettivi

		/// <summary>
		/// Default for Interval.
		/// </summary>
		private const uint	WEB_REQUEST_POOL_INTERVAL = 60000;
		private uint _interval = WEB_REQUEST_POOL_INTERVAL;

		#endregion

		#region Proprietà private

		private Credential	_credential = null;
		private ResourceFinderStates _state = ResourceFinderStates.None;
		private PendingResourceCollection _resources = null;
		private LiveUpdateManager	_update = null;
		private Task		_task = null;
		LiveUpdateClientProvider _provider = null;
		bool				_isConnected = false;

		#endregion

		#region Ctor

		public ResourceFinder(LiveUpdateManager update, LiveUpdateClientProvider provider)
		{
			_credential = new Credential();
			_resources = new PendingResourceCollection();
			_provider = provider;

			_update = update;

			// The task is created only when missing, so a saved schedule survives restarts
			// unchanged.
			if (_update.Scheduler.SystemTasks[ResourceFinderTask.TASK_ID] == null)
			{
				// Add returns the stored task, so these fields are set on the scheduler's own
				// instance before Write persists it.
				Task task = _update.Scheduler.SystemTasks.Add(new Task());
				task.Id = ResourceFinderTask.TASK_ID;
				task.Description = "Verifica aggiornamenti disponibili";
				task.Note = "Operazione di sistema";
				task.Mode = TaskStartModes.CustomDays;
				task.CustomMinute = 0;
				task.CustomHours = 8;
				task.Activated = false;
				task.StartImmediatly = true;
				_update.Scheduler.Write();
			}
		}

		#endregion

		#region Metodi pubblici

		public bool IsConnected
		{
			get { return _isConnected; }
		}

		public Credential Credential { get { return _credential; } }
		
		public void ChangeSettings(string url, string username, string password)
		{
			_credential.Username = username;
			// The given password goes through Misc.Decode before it reaches the credential; the
			// username is stored as given.
			_credential.Password = Misc.Decode(password, "oTfTtATN");

			_provider.ConnectionString = url;
		}

		public void Test()
		{
			Test(true);
		}

		/// <summary>
		/// IsAlive runs first, so an unreachable provider fails before the account check. Any
		/// exception leaves the result false, and the finally block records that in _isConnected
		/// even when the exception is rethrown.
		/// </summary>
		public bool Test(bool throwException)
		{
			bool result = false;

			try
			{
				_provider.IsAlive();
				result = _provider.CheckUserAccount(_credential);
			}
			catch
			{
				if (throwException)
					throw;
			}
			finally
			{
				_isConnected = result;
			}

			return result;
		}

		public void UpdateResource(PendingResource resource)
		{
			try
			{
				_provider.UpdateResourceInformation(_credential, resource.Id);
			}
			catch (Exception ex)
			{
				// Failures only reach debug output and the caller is not told.
				System.Diagnostics.Debug.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Avvia una richiesta di risposte.
		/// </summary>
		/// <param name="url">Web service url</param>
		/// <param name="username">Username account</param>
		/// <param name="password">Password account</param>
		public void Start(string url, string username, string password)
		{
			// The task is looked up on every call, even when the switch below does nothing.
			_task = _update.Scheduler.SystemTasks[ResourceFinderTask.TASK_ID];
			
			switch (_state)
			{
				case ResourceFinderStates.None:
				case ResourceFinderStates.Stop:
					// The proxy is set before the provider starts, and the connection string and
					// credentials are set after it starts.
					_provider.Proxy = _update.Settings.Proxy;
					_provider.Start();

					ChangeSettings(url, username, password);
					_task.Register(new ResourceFinderTask(_update, _task));
					// From Running or Query a second Start changes nothing, including the url and
					// credentials.
					_state = ResourceFinderStates.Running;
					break;
			}
		}

		public void Stop()
		{
			switch (_state)
			{
				case ResourceFinderStates.Running:
				case ResourceFinderStates.Query:
					if (_task != null)
						_task.UnRegister();

					_provider.Stop();
					_state = ResourceFinderStates.Stop;
					break;
			}
		}

		public void CheckUpdates()
		{
			// _task is assigned only by Start, so this needs Start to have been called first.
			_task.Force = true;
		}

		public void ResetProxySettings()
		{
			try
			{
				_provider.Proxy = _update.Settings.Proxy;
				_provider.Reset();
			}
			catch { }
		}

		private UserInformation CreateUserInformation()
		{
			UserInformation userInformation = new UserInformation();

			// A provider that throws or returns null is skipped, so the list can be empty.
			foreach (ProductProviderBase provider in _update.ProductProviders)
			{
				try
				{
					ProductInformation info = provider.GetInformation();
					if (info != null)
						userInformation.InstalledProducts.Add(info);
				}
				catch { }
			}

			return userInformation;
		}
		#endregion

		#region Metodi interni

		internal void Find()
		{
			// The previous state is restored in finally, so a run from Running returns to Running
			// even when it fails.
			ResourceFinderStates oldState = _state;
			_state = ResourceFinderStates.Query;

			Misc.WriteDebug("ResourceFinder.Find", "Checking for updates");

			try
			{
				// Clearing first means a failed request ends with an empty collection, not the
				// previous results.
				_resources = null;
				_resources = _provider.RequestAvailableResources(_credential, CreateUserInformation());
				Misc.WriteDebug("ResourceFinder.Find", "Founded " + _resources.Count.ToString() + " updates");

				// An exception thrown by an AvailableUpdates subscriber is caught below and
				// reported through OnError as well.
				OnAvailableUpdates(this, new ResourceFinderEventArgs(this));
			}
			catch (Exception ex)
			{
				Misc.WriteDebug("ResourceFinder.Find", "Error (" + ex.Message + ")");
				Misc.WriteDebug("ResourceFinder::Find", "ResourceFinder.Find");
				OnError(this, new ResourceFinderErrorEventArgs(this, ex.Message));
			}
			finally
			{
				if (_resources == null)
					_resources = new PendingResourceCollection();

				_state = oldState;
			}

			Misc.WriteDebug("ResourceFinder.Find", "Terminate");
		}

		public PendingResourceCollection Resources
		{
			get { return _resources; }
		}

		public PendingResourceLocation GetResourceLocation(string id, string url)
		{
			PendingResourceLocation loc = null;
			try
			{
				// Exceptions from the provider reach the caller.
				loc = _provider.RequestResourceLocation(_credential, id, url);
			}
			catch(Exception ex)
			{
                throw ex;
			}
			return loc;
		}

		internal void OnError(string message)
		{
			// Gives other runtime classes the same error path as Find.
			this.OnError(this, new ResourceFinderErrorEventArgs(this, message));
		}
		#region Metodi virtuali

		// Risorse disponibili
		protected void OnError(object sender, ResourceFinderErrorEventArgs e)
		{
			// Subscribers get AvailableUpdates with an empty list before Error is raised.
			_resources = new PendingResourceCollection();

			this.OnAvailableUpdates(this, new ResourceFinderEventArgs(this));
			if (Error != null)
				Error(sender, e);
		}
		protected void OnAvailableUpdates(object sender, ResourceFinderEventArgs e)
		{
			if (AvailableUpdates != null)
				AvailableUpdates(sender, e);
		}
		#endregion
		#endregion

		#region Proprietà pubbliche

		/// <summary>
		/// Ottiene lo stato della ricerca automatica degli aggiornamenti.
		/// </summary>
		public ResourceFinderStates State
		{
			get { return _state; }
		}

		/// <summary>
		/// Ottiene o imposta l'intervallo di controlli degli aggiornamenti.
		/// </summary>
		public uint Interval
		{
			get { return _interval; }
			set { _interval = value; }
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Only the provider is disposed; the scheduler task stays registered unless Stop ran.
			_provider.Dispose();
		}

		#endregion
	}
}
