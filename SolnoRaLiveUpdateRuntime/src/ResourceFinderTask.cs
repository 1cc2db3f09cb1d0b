using System;
using SolnoRa.Runtime.Services.Schedulation;
using SolnoRa.Common.Utils;
using SolnoRa.Runtime.Services;
using SolnoRa.LiveUpdate.Common;

namespace SolnoRa.LiveUpdate.Runtime
{
	#region ResourceFinderTask

	/// <summary>
	/// Scheduled task that checks the connection to the update source and, when the check passes,
	/// runs the resource finder.
	/// </summary>
	internal class ResourceFinderTask : TaskRegistration
	{
		#region Fields

		/// <summary>
		/// Fixed identifier for this task. Code that looks the task up by this string breaks if it
		/// changes.
		/// </summary>
		public const string TASK_ID = "::RESOURCEFINDER_TASK::";

		private LiveUpdateManager _update = null;

		#endregion

		#region Constructors and Destructors

		//
		// Internal constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceFinderTask" /> class.
		/// </summary>
		internal ResourceFinderTask(LiveUpdateManager update, Task task) : base(task)
		{
			_update = update;
		}

		#endregion

		#region Methods

		//
		// Public methods

		/// <summary>
		/// Checks the task.
		/// </summary>
		public override bool CheckTask()
		{
			// Stays false when the connection check throws, so the scheduler reads a failure as
			// "do not run".
			bool check = false;
			try
			{
                Misc.WriteDebug("ResourceFinder::CheckTask", "_update.CheckConnection");
				// The task description is passed through as the connection argument, so editing it
				// changes which connection is checked.
				check = _update.CheckConnection(Task.Description, true);
			}
			catch(Exception ex)
			{
                Misc.WriteDebugException("ResourceFinder::CheckTask", ex);
				// The error is kept on the task and also raised through the finder's error event,
				// so both the scheduler view and finder listeners see it.
				Task.LastErrorMessage = ex.Message;
				_update.ResourceFinder.OnError(ex.Message);
			}
            Misc.WriteDebug("ResourceFinder::CheckTask", "CheckTask = " + check.ToString());
			return check;
		}

		/// <summary>
		/// Starts the task.
		/// </summary>
		public override void StartTask()
		{
			// Find failures are only logged. Any exception is swallowed so the stop call below
			// always runs.
			try
			{
                SolnoRa.Common.Utils.Misc.WriteDebug("ResourceFinder::StartTask", "ResourceFinder.Find");
				_update.ResourceFinder.Find();
			}
			catch(Exception ex)
			{
                SolnoRa.Common.Utils.Misc.WriteDebugException("ResourceFinder::StartTask", ex);
			}
			// Stops the task after every run, whether Find succeeded or not.
			base.StopTask();
		}

		#endregion
	}

	#endregion

	#region ResourceFinderEventArgs

	/// <summary>
	/// Information about the query events
	/// </summary>
	internal class ResourceFinderEventArgs : EventArgs
	{
		#region Fields

		//
		// private fields

		private ResourceFinder _finder = null;

		#endregion

		#region Constructors and Destructors

		//
		// Internal constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceFinderEventArgs"/> class.
		/// </summary>
		/// <param name="finder">The finder.</param>
		internal ResourceFinderEventArgs(ResourceFinder finder)
		{
			// The finder may be null. Nothing here checks it.
			_finder = finder;
		}

		#endregion

		#region Properties

		//
		// public properties
		
		/// <summary>
		/// Resource finder
		/// </summary>
		public ResourceFinder ResourceFinder 
		{
			get { return _finder; }
		}

		#endregion
	}

	#endregion

	#region ResourceFinderErrorEventArgs

	/// <summary>
	/// Information about the query events error
	/// </summary>
	internal class ResourceFinderErrorEventArgs : ResourceFinderEventArgs
	{
		#region Fields

		//
		// private fields

		private string _message = string.Empty;

		#endregion

		#region Constructors and Destructors

		//
		// Internal constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ResourceFinderErrorEventArgs"/> class.
		/// </summary>
		/// <param name="finder">The finder.</param>
		/// <param name="message">The message.</param>
		internal ResourceFinderErrorEventArgs(ResourceFinder finder, string message) : base(finder)
		{
			// Stored as given, so Message can be null if the caller passes null.
			_message = message;
		}

		#endregion

		#region Properties

		//
		// public properties
		
		/// <summary>
		/// Gets the error message.
		/// </summary>
		/// <value>The error message.</value>
		public string Message 
		{
			get { return _message; }
		}

		#endregion
	}

	#endregion
}
