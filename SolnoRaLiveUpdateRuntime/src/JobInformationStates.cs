/*
 * Integer-backed job states with explicit values 0 through 8, so each name keeps a fixed number.
 */
using SolnoRa.LiveUpdate.Common;
using SolnoRa.Net;
using SolnoRa.Common.Utils;

namespace SolnoRa.LiveUpdate.Runtime
{
	#region JobInformationStates

	public enum JobInformationStates : int
	{
		Queued = 0,
		Connecting = 1,
		Transferring = 2,
		Suspended = 3,
		Errors = 4,
		TransientError = 5,
		Transferred = 6,
		Acknowledged = 7,
		Cancelled = 8
	}

	#endregion
}
