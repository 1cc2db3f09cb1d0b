namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Stato del server di aggiornamento letto dal controller del servizio.
	/// </summary>
	public enum ServiceState
	{
		None,
		Running,
		Stopped
	}
}
