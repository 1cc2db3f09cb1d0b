/*
 * Transfer states of a pending resource; new resources start as Suspended.
 */
namespace SolnoRa.LiveUpdate.Common
{
	public enum PendingResourceStates
	{
		Queued=0,
		Connecting=1,
		Transferring=2,
		Suspended=3,
		Errors=4,
		TransientError=5,
		Transferred=6,
		Acknowledged=7,
		Cancelled=8
	}
}
