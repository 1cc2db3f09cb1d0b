using SolnoRa.LiveUpdate.Common;
using SolnoRa.Common.Communication;
using SolnoRa.Runtime.Services.Schedulation;

namespace SolnoRa.LiveUpdate.Runtime
{
	#region LiveUpdateClientResourceEventArgs

	/// <summary>
	/// Event information about obtain/delete/abort a remote resource
	/// </summary>
	public class LiveUpdateClientResourceEventArgs : LiveUpdateClientEventArgs
	{
		#region Constructors and Destructors

		//
		// Internal constructors and destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LiveUpdateClientResourceEventArgs"/> class.
		/// </summary>
		/// <param name="manager">The manager.</param>
		/// <param name="dialog">The dialog window.</param>
		/// <param name="request">The request.</param>
		/// <param name="action">The action</param>
		/// <param name="resource">The resource.</param>
		internal LiveUpdateClientResourceEventArgs(LiveUpdateManager manager, DialogClient dialog, ResourceRequests request, RequestActions action, PendingResource resource) : base(manager, dialog, action)
		{
			// Both the request kind and the target resource are kept as given. The resource is not
			// checked for null.
			_request = request;
			_resource = resource;
		}
		#endregion

		#region Fields

		//
		// private fields

		private ResourceRequests _request = ResourceRequests.None;
		/// <summary>
		/// The resource the request refers to, stored by reference and never copied.
		/// </summary>
		private PendingResource _resource = null;

		#endregion

		#region Properties

		//
		// public properties

		/// <summary>
		/// Gets the resource request.
		/// </summary>
		/// <value>The resource request.</value>
		public ResourceRequests ResourceRequest 
		{ 
			get { return _request; }
		}

		/// <summary>
		/// Gets the resource.
		/// </summary>
		/// <value>The resource.</value>
		public PendingResource Resource 
		{ 
			get { return _resource; }
		}

		#endregion		
	}

	#endregion
}
