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
}
