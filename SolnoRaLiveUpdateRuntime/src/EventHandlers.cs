namespace SolnoRa.LiveUpdate.Runtime
{
	#region Event handlers

	/// <summary>
	/// Handles a download error.
	/// </summary>
	public delegate void DownloadErrorEventHandler(object sender, DownloadErrorEventArgs e);

	/// <summary>
	/// Handles a download event.
	/// </summary>
	public delegate void DownloadEventHandler(object sender, DownloadEventArgs e);

	/// <summary>
	/// Handles the download progress.
	/// </summary>
	public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);

	/// <summary>
	/// Handles a client diagnostic event.
	/// </summary>
	public delegate void LiveUpdateClientDiagnosticEventHandler(object sender, LiveUpdateClientDiagnosticEventArgs e);

	/// <summary>
	/// Handles a client error.
	/// </summary>
	public delegate void LiveUpdateClientErrorEventHandler(object sender, LiveUpdateClientErrorEventArgs e);

	/// <summary>
	/// Handles a client event.
	/// </summary>
	public delegate void LiveUpdateClientEventHandler(object sender, LiveUpdateClientEventArgs e);

	/// <summary>
	/// Handles a client request.
	/// </summary>
	public delegate void LiveUpdateClientRequestEventHandler(object sender, LiveUpdateClientRequestEventArgs e);

	/// <summary>
	/// Handles a client resource request.
	/// </summary>
	public delegate void LiveUpdateClientResourceEventHandler(object sender, LiveUpdateClientResourceEventArgs e);

	/// <summary>
	/// Handles a client resources request.
	/// </summary>
	public delegate void LiveUpdateClientResourcesEventHandler(object sender, LiveUpdateClientResourcesEventArgs e);

	/// <summary>
	/// Handles a client task request.
	/// </summary>
	public delegate void LiveUpdateClientTaskEventHandler(object sender, LiveUpdateClientTaskEventArgs e);

	/// <summary>
	/// Handles a live update event.
	/// </summary>
	public delegate void LiveUpdateEventHandler(object sender, LiveUpdateEventArgs e);

	/// <summary>
	/// Handles a resource error.
	/// </summary>
	public delegate void LiveUpdateResourceErrorEventHandler(object sender, LiveUpdateResourceErrorEventArgs e);

	/// <summary>
	/// Handles a resource event.
	/// </summary>
	public delegate void LiveUpdateResourceEventHandler(object sender, LiveUpdateResourceEventArgs e);

	/// <summary>
	/// Handles a resource finder error.
	/// </summary>
	internal delegate void ResourceFinderErrorEventHandler(object sender, ResourceFinderErrorEventArgs e);

	/// <summary>
	/// Handles a resource finder event.
	/// </summary>
	internal delegate void ResourceFinderEventHandler(object sender, ResourceFinderEventArgs e);

	#endregion
}
