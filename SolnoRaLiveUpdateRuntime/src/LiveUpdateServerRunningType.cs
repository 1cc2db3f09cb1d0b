using SolnoRa.LiveUpdate.Common;
using SolnoRa.Runtime.Services.Schedulation;

namespace SolnoRa.LiveUpdate.Runtime
{
	#region LiveUpdateServerRunningType

	/// <summary>
	/// Server running types
	/// </summary>
	public enum LiveUpdateServerRunningType : int
	{
		/// <summary>
		/// Run as system service.
		/// </summary>
		RunAsService = 1,
		/// <summary>
		/// Run as a process.
		/// </summary>
		RunAsStandAlone,
	}

	#endregion
}
