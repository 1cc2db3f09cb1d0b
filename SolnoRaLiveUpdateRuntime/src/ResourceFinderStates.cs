/*
 * Internal finder states, numbered implicitly from None at 0 to Suspended at 4.
 */
namespace SolnoRa.LiveUpdate.Runtime
{
	#region ResourceFinderStates

	internal enum ResourceFinderStates : int
	{
		None = 0,

		Running,

		Stop,

		Query,

		Suspended,
	}

	#endregion
}
