/*
 * Integer codes for resource, settings, section and task requests; each Set is 5 and each Get is
 * 6.
 */
using SolnoRa.LiveUpdate.Common;
using SolnoRa.Net;
using SolnoRa.Common.Utils;

namespace SolnoRa.LiveUpdate.Runtime
{
	#region ResourceRequests

	public enum ResourceRequests : int
	{
		None = 0,
		Download,
		Delete,
		Suspend,
		Abort,
		Set,
		Get
	}

	public enum SettingsRequests : int
	{
		None = 0,
		Set = 5,
		Get
	}

	public enum SectionsRequests : int
	{
		None = 0,
		Set = 5,
		Get
	}

	public enum TaskRequests : int
	{
		None = 0,

		Execute,

		/// <summary>
		/// Skips 2 to 4 so Set lines up with ResourceRequests.Set.
		/// </summary>
		Set = 5,

		Get
	}

	#endregion
}
