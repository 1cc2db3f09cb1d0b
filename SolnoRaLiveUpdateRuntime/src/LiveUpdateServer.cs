/*
 * Runs a TCP control server for the live-update manager. Start starts the manager, opens a
 * listener on the configured port and launches a polling thread that wraps each accepted
 * connection in a ListeningClient bound to one shared ServerNotifier. Manager and scheduler events
 * are turned into XML DataStream broadcasts through that notifier. Stop must undo this in order:
 * stop the manager, clear the loop flag, close the listener, stop the clients, then wait on
 * _signal until the polling thread has left its loop. The loop flag, _connected and _signal are
 * shared between Stop and that thread.
 */
namespace SolnoRa.LiveUpdate.Runtime
{
	using System;
	using System.Threading;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using System.Net.Sockets;

	using SolnoRa.Common;
	using SolnoRa.Common.Utils;
	using SolnoRa.Net;
	using SolnoRa.LiveUpdate.Common;
	using SolnoRa.LiveUpdate.Common.Diagnostics;
	using SolnoRa.Runtime.Services.Schedulation;

	/// <summary>
	/// Designer component that owns the manager, the listener thread and the connected-client
	/// collection.
	/// </summary>
	public class LiveUpdateServer : System.ComponentModel.Component
	{
		private LiveUpdateManager liveUpdateManager;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Thread running listening_pool; it is never joined, and Stop waits on _signal instead.
		/// </summary>
		private Thread				_listenerPool = null;
		private TcpListener			_listener = null;
		/// <summary>
		/// Read by the polling loop on every pass; setting it false ends the loop within about one
		/// 200 ms sleep.
		/// </summary>
		private bool				_activateListenerPool = false;
		/// <summary>
		/// True only while listening_pool is inside its run, so Stop knows whether there is a
		/// thread to wait for.
		/// </summary>
		private bool				_connected = false;
		private bool				_isStarted = false;

		private ListeningClientCollection	_clients = null;
		private ServerNotifier				_notifier = null;
		/// <summary>
		/// Exists only during Stop; the polling thread sets it on exit if it is not null.
		/// </summary>
		private ManualResetEvent			_signal = null;

		public ListeningClientCollection Clients
		{
			get { return _clients; }
		}

		public LiveUpdateManager LiveUpdateManager
		{
			get { return liveUpdateManager; }
		}

		/// <summary>
		/// Adding the component to the container means disposing the container calls Dispose, which
		/// stops a started server.
		/// </summary>
		public LiveUpdateServer(System.ComponentModel.IContainer container)
		{
			container.Add(this);

			InitializeComponent();

			// One notifier serves every accepted client and every event handler below.
			_notifier = new ServerNotifier(this);
		}

		public LiveUpdateServer()
		{
			InitializeComponent();

			_notifier = new ServerNotifier(this);
		}
		public bool IsStarted
		{ 
			get { return _isStarted; }
		}

		public void Start()
		{
			// A new collection on each Start, so clients from an earlier run are not carried over.
			_clients = new ListeningClientCollection();

			liveUpdateManager.Start();

			_activateListenerPool = true;

			try
			{
				// The port-only constructor listens on any local address; a bind failure is logged
				// and rethrown, so no thread starts and _isStarted stays false.
				_listener = new TcpListener(liveUpdateManager.Settings.Port);
				_listener.Start();
			}
			catch (Exception ex)
			{
				Misc.WriteDebug("LiveUpdateServer.Star", "Error:" + ex.Message);
				throw;
			}
			// Activate listener pool
			_listenerPool = new Thread(new ThreadStart(listening_pool));
			// The thread is not marked as background, so it keeps the process alive until its loop
			// ends.
			_listenerPool.Start();

			_isStarted = true;
		}

		public void Stop()
		{
			Misc.WriteDebug("LiveUpdateServer.Stop", "Begin");

			// The event is created before the loop flag is cleared, so the exiting thread always
			// finds a non-null signal to set.
			_signal = new ManualResetEvent(false);

			_isStarted = false;

			// Stop all services
			Misc.WriteDebug("LiveUpdateServer.Stop", "Stopping services");

			try
			{
				// Failures here are swallowed so the listener and clients are still shut down.
				liveUpdateManager.Stop();
			}
			catch{}
	
			_activateListenerPool = false;

			// Stop listener
			Misc.WriteDebug("LiveUpdateServer.Stop", "Stopping listner");

			try
			{
				// Closing the listener while the thread is in Pending or AcceptTcpClient makes
				// that call throw; the loop logs it and then exits because the flag is already
				// false.
				_listener.Stop();
			}
			catch{}
			_listener = null;

			// Stop all clients
			Misc.WriteDebug("LiveUpdateServer.Stop", "Disconnecting clients");

			// Walking from the end keeps the indexes of clients not yet visited valid if a
			// client's Stop removes its entry.
			if (_clients != null)
				for (int i = _clients.Count - 1; i >= 0; i--)
				{
					try
					{
						if (_clients[i] != null)
							_clients[i].Stop();
					}
					catch{}
				}
			_clients = null;

			// Wait for abort listening
			Misc.WriteDebug("LiveUpdateServer.Stop", "Wait for closing");

			// Waits only if the polling thread is still running; if it already finished, WaitOne
			// would never be signalled.
			if (_connected)
				_signal.WaitOne();
			_signal.Close();
			_signal = null;

			Misc.WriteDebug("LiveUpdateServer.Stop", "End");
		}

		/// <summary>
		/// Polls Pending before accepting so AcceptTcpClient never blocks and the loop can see the
		/// stop flag. New connections and shutdown are both noticed within about 200 ms.
		/// </summary>
		private void listening_pool()
		{
			_connected = true;

			Misc.WriteDebug("LiveUpdateServer.ListningPool", "Start");

			while (_activateListenerPool)
			{
				try
				{
					if (_listener.Pending())
					{
						Misc.WriteDebug("LiveUpdateServer.ListningPool", "Accept");

						TcpClient client = _listener.AcceptTcpClient();
						if (client != null)
						{
							Misc.WriteDebug("LiveUpdateServer.ListningPool", "Client connected");

							// The client is not added to Clients here; the shared notifier is
							// passed in with it.
							ListeningClient c = new ListeningClient(_notifier, client);
							c.Start();
							Misc.WriteDebug("LiveUpdateServer.ListningPool", "Client started");
						}
					}
				}
				catch (Exception ex)
				{
					// Any error is logged and the loop keeps going, so one failed accept does not
					// end listening.
					Misc.WriteDebug("LiveUpdateServer.ListningPool", "Error: " + ex.Message);
				}

				Thread.Sleep(200);
			}

			Misc.WriteDebug("LiveUpdateServer.ListningPool", "Stop");

			// _connected is cleared before the signal is set, so Stop does not wait on a thread
			// that has already finished.
			_connected = false;
			if (_signal != null)
				_signal.Set();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Stops a running server before the container holding the manager is disposed.
				if (_isStarted)
					Stop();
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.liveUpdateManager = new SolnoRa.LiveUpdate.Runtime.LiveUpdateManager(this.components);
            this.liveUpdateManager.DownloadProgress += new SolnoRa.LiveUpdate.Runtime.LiveUpdateResourceEventHandler(this.liveUpdateManager_DownloadProgress);
            this.liveUpdateManager.ResourceError += new SolnoRa.LiveUpdate.Runtime.LiveUpdateResourceErrorEventHandler(this.liveUpdateManager_ResourceError);
            this.liveUpdateManager.DownloadAbort += new SolnoRa.LiveUpdate.Runtime.LiveUpdateResourceEventHandler(this.liveUpdateManager_DownloadAbort);
            this.liveUpdateManager.AvailableUpdates += new SolnoRa.LiveUpdate.Runtime.LiveUpdateEventHandler(this.liveUpdateManager_AvailableUpdates);
            this.liveUpdateManager.DownloadComplete += new SolnoRa.LiveUpdate.Runtime.LiveUpdateResourceEventHandler(this.liveUpdateManager_DownloadComplete);
            this.liveUpdateManager.ResourceRefresh += new SolnoRa.LiveUpdate.Runtime.LiveUpdateResourceEventHandler(this.liveUpdateManager_ResourceRefresh);
            this.liveUpdateManager.Updating += new SolnoRa.LiveUpdate.Runtime.LiveUpdateResourceEventHandler(this.liveUpdateManager_Updating);

            this.liveUpdateManager.Scheduler.TaskStart += new SolnoRa.Runtime.Services.Schedulation.SchedulerTaskEventHandler(Scheduler_TaskStart);
            this.liveUpdateManager.Scheduler.TaskComplete += new SolnoRa.Runtime.Services.Schedulation.SchedulerTaskEventHandler(Scheduler_TaskComplete);
			this.LiveUpdateManager.Scheduler.TaskError+=new SchedulerTaskEventHandler(Scheduler_TaskError);
        }

		#endregion

		/// <summary>
		/// Each handler serializes a cloned snapshot, so the payload is fixed at the time of the
		/// event; broadcasts reach only clients that have sent their client info.
		/// </summary>
		private void liveUpdateManager_AvailableUpdates(object sender, LiveUpdateEventArgs e)
		{
			// The list of last updates is sent only when it is non-empty; the full status is
			// always sent.
			if (liveUpdateManager.LastAvailableResources.Count > 0)
				_notifier.BroadCastingSend(new DataStream("get::lastupdates", _notifier.ObjectToString(liveUpdateManager.LastAvailableResources.Clone())));
			_notifier.BroadCastingSend(new DataStream("get::status", _notifier.ObjectToString(liveUpdateManager.AvailableResources.Clone())));
		}

		private void liveUpdateManager_DownloadAbort(object sender, LiveUpdateResourceEventArgs e)
		{
			// An abort is reported like an error: an error notice, then the resource's current
			// state.
			_notifier.BroadCastingSend(new DataStream("notify::download_error", _notifier.ObjectToString(e.Resource.Clone())));
			_notifier.BroadCastingSend(new DataStream("notify::resource", _notifier.ObjectToString(e.Resource.Clone())));
		}

		private void liveUpdateManager_DownloadComplete(object sender, LiveUpdateResourceEventArgs e)
		{
			_notifier.BroadCastingSend(new DataStream("notify::download_complete", _notifier.ObjectToString(e.Resource.Clone())));
			// After a download finishes, clients also get a fresh full server state.
			_notifier.BroadCastingSend(new DataStream("get::serverstate", _notifier.ObjectToString(_notifier.CreateServerState())));
		}

		private void liveUpdateManager_DownloadProgress(object sender, LiveUpdateResourceEventArgs e)
		{
			_notifier.BroadCastingSend(new DataStream("notify::resource", _notifier.ObjectToString(e.Resource.Clone())));
		}

		private void liveUpdateManager_ResourceError(object sender, LiveUpdateResourceErrorEventArgs e)
		{
			_notifier.BroadCastingSend(new DataStream("notify::download_error", _notifier.ObjectToString(e.Resource.Clone())));
			_notifier.BroadCastingSend(new DataStream("notify::resource", _notifier.ObjectToString(e.Resource.Clone())));
		}

		private void liveUpdateManager_ResourceRefresh(object sender, LiveUpdateResourceEventArgs e)
		{
			_notifier.BroadCastingSend(new DataStream("notify::resource", _notifier.ObjectToString(e.Resource.Clone())));
		}

		private void Scheduler_TaskStart(object sender, SchedulerTaskEventArgs e)
		{
			_notifier.BroadCastingSend(new DataStream("get::serverstate", _notifier.ObjectToString(_notifier.CreateServerState())));
		}

		private void Scheduler_TaskComplete(object sender, SchedulerTaskEventArgs e)
		{
			// The task is serialized as it is, without a clone.
			_notifier.BroadCastingSend(new DataStream("get::task", _notifier.ObjectToString(e.Task)));
			_notifier.BroadCastingSend(new DataStream("get::serverstate", _notifier.ObjectToString(_notifier.CreateServerState())));
		}

		private void liveUpdateManager_Updating(object sender, LiveUpdateResourceEventArgs e)
		{
			_notifier.BroadCastingSend(new DataStream("notify::serverupdate", _notifier.ObjectToString(e.Resource.Clone())));
		}

		private void Scheduler_TaskError(object sender, SchedulerTaskEventArgs e)
		{
			_notifier.BroadCastingSend(new DataStream("notify::taskerror", _notifier.ObjectToString(e.Task)));
			_notifier.BroadCastingSend(new DataStream("get::serverstate", _notifier.ObjectToString(_notifier.CreateServerState())));
		}
	}
}
