using System;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.Net;

namespace SolnoRa.LiveUpdate.Runtime
{
	/// <summary>
	/// Live update resource error event args
	/// </summary>
	public class LiveUpdateResourceErrorEventArgs : LiveUpdateResourceEventArgs
	{
		#region Fields

		//
		// private fields

		private string _errorMessage = string.Empty;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LiveUpdateResourceErrorEventArgs"/> class.
		/// </summary>
		/// <param name="resource">The resource.</param>
		/// <param name="errorMessage">The error message.</param>
		public LiveUpdateResourceErrorEventArgs(PendingResource resource, string errorMessage) : base(resource)
		{
			// The message is stored as given. Null is not replaced by the empty default.
			_errorMessage = errorMessage;
		}

		#endregion

		#region Properties

		//
		// public properties

		/// <summary>
		/// Gets the error message.
		/// </summary>
		/// <value>The error message.</value>
		public string ErrorMessage 
		{
			get { return _errorMessage; }
		}
		#endregion
	}

	/// <summary>
	/// Live update client error event args
	/// </summary>
	public class LiveUpdateClientErrorEventArgs : LiveUpdateClientEventArgs
	{
		#region Fields

		//
		// private fields

		private Exception _exception = null;

		#endregion

		#region Constructors and Destructors

		//
		// Internal constructors and destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LiveUpdateClientErrorEventArgs"/> class.
        /// </summary>
        /// <param name="dialog">The dialog window.</param>
        /// <param name="exception">The exception.</param>
        internal LiveUpdateClientErrorEventArgs(DialogClient dialog, Exception exception)
            : base(dialog)
        {
            // The exception is stored by reference and may be null.
            _exception = exception;
        }

		#endregion

		#region Properties

		//
		// public properties

		/// <summary>
		/// Gets the exception.
		/// </summary>
		/// <value>The exception.</value>
		public Exception Exception 
		{
			get { return _exception; }
		}

		#endregion
	}

	public class LiveUpdateClientDiagnosticEventArgs : LiveUpdateClientEventArgs
	{
        /// <summary>
        /// The total size is passed straight to the inherited TotalSize property. It is not checked
        /// for range or sign.
        /// </summary>
        internal LiveUpdateClientDiagnosticEventArgs(LiveUpdateManager manager, DialogClient dialog, RequestActions action, long totalSize)
			: base(manager, dialog, action)
		{
			TotalSize = totalSize;
		}
	}
}
