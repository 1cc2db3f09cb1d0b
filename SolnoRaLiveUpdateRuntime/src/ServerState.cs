using SolnoRa.LiveUpdate.Common;
using SolnoRa.Runtime.Services.Schedulation;
using System.Xml.Serialization;

namespace SolnoRa.LiveUpdate.Runtime
{
	/// <summary>
	/// Server status
	/// </summary>
	public class ServerState
	{
		#region Fields
		//
		// private fields
		//
		private PendingResourceCollection _storageResources = null;
		/// <summary>
		/// Each collection is created in the constructor, so a new instance never has null members.
		/// </summary>
		private PendingResourceCollection _availableResources = null;
		private PendingResourceCollection _installableResources = null;
		private PendingResourceCollection _installedResources = null;
		/// <summary>
		/// Tasks and settings sit alongside the four resource lists and are replaced as whole
		/// objects through their setters.
		/// </summary>
		private TaskCollection _tasks = null;
		private Settings _settings = null;
		private bool _isConnected = false;
		#endregion

		#region Constructors and Destructors
		//
		// constructors and destructors
		//
		/// <summary>
		/// Initializes a new instance of the <see cref="ServerState"/> class.
		/// </summary>
		public ServerState()
		{
			// Creates every member up front so callers can use them without null checks. The
			// setters below can still put null back.
			_storageResources = new PendingResourceCollection();
			_availableResources = new PendingResourceCollection();
			_installableResources = new PendingResourceCollection();
			_installedResources = new PendingResourceCollection();
			_tasks = new TaskCollection();
			_settings = new Settings();
		}
		#endregion

		#region Properties
		//
		// public properties
		//

		public bool IsConnected
		{
			// A plain flag. Nothing in this class sets it, so its value comes only from callers.
			get { return _isConnected; }
			set { _isConnected = value; }
		}

		/// <summary>
		/// Gets or sets the installed resources.
		/// </summary>
		/// <value>The installed resources.</value>
		public PendingResourceCollection InstalledResources 
		{
			get{ return _installedResources; }
			// The setters replace the reference without copying, so the caller and this state then
			// share one collection.
			set { _installedResources = value; }
		}

		/// <summary>
		/// Gets or sets the installable resources.
		/// </summary>
		/// <value>The installable resources.</value>
		public PendingResourceCollection InstallableResources 
		{
			get { return _installableResources; }
			set { _installableResources = value; }
		}

		/// <summary>
		/// Gets or sets the storage resources.
		/// </summary>
		/// <value>The storage resources.</value>
		public PendingResourceCollection StorageResources 
		{
			get { return _storageResources; }
			set { _storageResources = value; }
		}

		/// <summary>
		/// Gets or sets the available resources.
		/// </summary>
		/// <value>The available resources.</value>
		public PendingResourceCollection AvailableResources 
		{
			get { return _availableResources; }
			set { _availableResources = value; }
		}

		/// <summary>
		/// Gets or sets the tasks.
		/// </summary>
		/// <value>The tasks.</value>
		public TaskCollection Tasks 
		{
			get { return _tasks; }
			set { _tasks = value; }
		}

		/// <summary>
		/// Gets or sets the settings.
		/// </summary>
		/// <value>The settings.</value>
		public Settings Settings 
		{
			get { return _settings; }
			set { _settings = value; }
		}
		#endregion
	}
}
