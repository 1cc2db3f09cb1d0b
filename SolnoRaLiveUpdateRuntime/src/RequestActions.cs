/*
 * Request action codes: None is 0, then Refresh 1, Diagnostic 2, RefreshInstalledResources 3.
 */
using SolnoRa.LiveUpdate.Common;
using SolnoRa.Net;

namespace SolnoRa.LiveUpdate.Runtime
{
	#region RequestActions

	public enum RequestActions : int
	{
		None = 0,

		Refresh,
		
		Diagnostic,

		RefreshInstalledResources,
	}

	#endregion
}
