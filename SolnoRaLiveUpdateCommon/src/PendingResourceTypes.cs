/*
 * Kinds of pending resource; new resources start as None.
 */
namespace SolnoRa.LiveUpdate.Common
{
	public enum PendingResourceTypes
	{
		None=0,
		Document=1,
		Update=2,
		Installation=3
	}
}
