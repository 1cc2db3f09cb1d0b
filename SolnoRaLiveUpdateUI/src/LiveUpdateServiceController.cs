/*
 * Controls a live-update server that runs either as a Windows service or as a separate process
 * reached through an IPC client, chosen once in the constructor. In service mode every operation
 * goes through a ServiceController. In process mode, state and stop go through the client, and
 * start launches the server executable only when the target machine is local. MachineName feeds
 * that local check, so it should be set before StartAndWait in process mode.
 */
using System;
using System.ServiceProcess;
using System.Net;
using SolnoRa.LiveUpdate.Runtime;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.Common.IPC;
namespace SolnoRa.LiveUpdate.UI
{
	using Client = SolnoRa.Common.IPC.Client;
	public class LiveUpdateServiceController : IDisposable
	{
		/// <summary>
		/// Name of the IPC server the client connects to in process mode.
		/// </summary>
		const string	SERVER_NAME		= "sealuserver";
		/// <summary>
		/// Fixed at construction and checked by every member; only the field for the chosen mode is
		/// created, the other stays null.
		/// </summary>
		LiveUpdateServerRunningType	_serverRunningType;
		private System.ServiceProcess.ServiceController serviceController1;
		private Client		_client;
		private string		_machineName;

		public LiveUpdateServiceController() : this( LiveUpdateServerRunningType.RunAsService )
		{
		
		}

		public LiveUpdateServiceController( LiveUpdateServerRunningType serverRunningType )
		{
			_serverRunningType = serverRunningType;
			if( _serverRunningType == LiveUpdateServerRunningType.RunAsService )
			{			
				this.serviceController1 = new System.ServiceProcess.ServiceController();
				this.serviceController1.ServiceName = "MineVex";			
			}
			else
				_client = new Client( SERVER_NAME );
		}
		
		/// <summary>
		/// Maps pending statuses to their target state; any other status, such as Paused, or an
		/// exception while reading Status leaves None. In process mode the answer is whether the
		/// client sees the server running.
		/// </summary>
		public ServiceState State
		{
			get{
				ServiceState	state = ServiceState.None;
				
				if( _serverRunningType == LiveUpdateServerRunningType.RunAsService )
				{
					// Refreshes first so Status reflects the service now rather than a cached
					// value.
					Refresh();
					try
					{
						if( serviceController1.Status == ServiceControllerStatus.Running ||
							serviceController1.Status == ServiceControllerStatus.StartPending )
							state = ServiceState.Running;

						if( serviceController1.Status == ServiceControllerStatus.Stopped ||
							serviceController1.Status == ServiceControllerStatus.StopPending )
							state = ServiceState.Stopped;
					}
					catch{}
				}
				else
				{
					if( _client != null )
						state = _client.ServerRunning ? ServiceState.Running : ServiceState.Stopped;
				}

				return state;
			}
		}

		/// <summary>
		/// In process mode the name is only stored for IsLocalhost; the client never receives it.
		/// </summary>
		public string MachineName
		{			
			get{
				if( _serverRunningType == LiveUpdateServerRunningType.RunAsService )
					return serviceController1.MachineName;
				return _machineName;
				}
			set{ 
				if( _serverRunningType == LiveUpdateServerRunningType.RunAsService )
					serviceController1.MachineName = value;
				_machineName = value;
				}
		}
		
		public void StartAndWait()
		{
			if( _serverRunningType == LiveUpdateServerRunningType.RunAsService )
			{
				serviceController1.Start();
				// Blocks up to one minute; WaitForStatus throws a timeout exception if Running is
				// not reached by then.
				serviceController1.WaitForStatus( ServiceControllerStatus.Running, new System.TimeSpan(0, 0, 1, 0, 0) );
			}
			else
			{				
				//Se è in locale lo avvia altrimenti lascia fare all'amministratore in qualche modo..
				if( IsLocalhost() == true )
				{
					string	exePath = System.IO.Path.Combine( LiveUpdateEnvironment.Istance.ServerFolder ,"GarteviaLiveUpdate.exe" );

					// Waits a fixed three seconds instead of polling for readiness; disposing
					// releases only the process handle, so the server keeps running.
					using( System.Diagnostics.Process.Start( exePath, "/start" ) )
						System.Threading.Thread.Sleep( 3000 );
				}
			}
		}

		public void Refresh()
		{
			if( serviceController1 != null )
			{
				try
				{
					serviceController1.Refresh();
				}
				catch{}
			}
		}
		
		public void StopAndWait()
		{
			if( _serverRunningType == LiveUpdateServerRunningType.RunAsService )
			{
				serviceController1.Stop();
				serviceController1.WaitForStatus( ServiceControllerStatus.Stopped, new System.TimeSpan(0, 0, 1, 0, 0) );
			}
			else
			{
				// Sends a stop request only when the server answers, then gives it the time to
				// stop, as StartAndWait does to start.
				if( _client != null && _client.ServerRunning == true )
				{
					_client.SendMessage( new Message( MessageCode.StopService ) );
					System.Threading.Thread.Sleep( 3000 );
				}
			}
		}

		/// <summary>
		/// Local means the resolved host name equals _machineName ignoring case, or the name is "."
		/// or "localhost". If DNS resolution throws, local stays at its initial true, so a failed
		/// lookup counts as local.
		/// </summary>
		private bool IsLocalhost()
		{
			bool	local = true;
			
			try{ local = string.Compare( Dns.Resolve( Dns.GetHostName() ).HostName, _machineName, true ) == 0; }
			catch{}

			local = local || _machineName == "." || string.Compare( _machineName, "localhost", true ) == 0;

			return local;
		}

		#region IDisposable Membri di

		/// <summary>
		/// Only service mode holds a controller to release.
		/// </summary>
		public void Dispose()
		{
			if( serviceController1 != null )
				serviceController1.Dispose();
		}

		#endregion
	}
}
