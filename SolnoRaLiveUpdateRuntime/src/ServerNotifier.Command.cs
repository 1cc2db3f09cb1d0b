/*
 * Dispatches commands from connected clients by their command string. Payloads are XML, turned
 * back into objects with ObjectFromStream; a null result means the data was unreadable, and the
 * command is then skipped without reply. Replies go to the sender with Send, and changes of shared
 * state are announced with BroadCastingSend, which reaches only clients whose Tag is set.
 * set::clientinfo is the command that sets Tag, so a client receives broadcasts only after sending
 * it. Unknown commands pass through the switch and are only logged.
 */
namespace SolnoRa.LiveUpdate.Runtime
{
	using System;
	using System.Diagnostics;
	using System.Xml.Serialization;

	using SolnoRa.Common;
	using SolnoRa.Common.Utils;
	using SolnoRa.Net;
	using SolnoRa.LiveUpdate.Common;
	using SolnoRa.LiveUpdate.Common.Diagnostics;
	using SolnoRa.Runtime.Services.Schedulation;

	internal partial class ServerNotifier 
	{
		/// <summary>
		/// Rejected data is only logged, and nothing is sent back.
		/// </summary>
		public void RejectingData(ListeningClient client, DataStream data)
		{
			Misc.WriteDebug("LiveUpdateServer.RejectingData", data.Command);
		}

		public void ReceivingData(ListeningClient client, DataStream data)
		{
			object o = null;

			Misc.WriteDebug("LiveUpdateServer.ReceivingData", "Command received " + data.Command);

			switch (data.Command)
			{
				case "diagnostic":
				{
					try
					{
						// A null report is answered with "failed" and an exception with "failed: "
						// plus its message, so the client always gets a diagnostic reply.
						TestingServiceReport tsr = _server.LiveUpdateManager.LaunchDiagnostic();
						if (tsr != null)
							Send(client, new DataStream("diagnostic", ObjectToString(tsr)));
						else
							Send(client, new DataStream("diagnostic", "failed"));
					}
					catch (Exception ex)
					{
						Send(client, new DataStream("diagnostic", "failed: " + ex.Message));
					}
					break;
				}

				case "test":
				{
					Send(client, new DataStream("set::test", "accepted"));
					// The payload is only written to debug output.
					Debug.WriteLine(data.Data);
					break;
				}

				case "get::serverstate":
				{
					Send(client, new DataStream("get::serverstate", ObjectToString(CreateServerState())));

					break;
				}

				case ("get::installedresources"):
				{
					// A full server state is built just to send its installed resources.
					Send(client, new DataStream("get::installedresources", ObjectToString(CreateServerState().InstalledResources)));

					break;
				}

				case ("set::clientinfo"):
				{
					// Set client by version
					if ((o = ObjectFromStream(typeof(ClientInfo), data.Data)) != null)
					{
						Send(client, new DataStream("get::serverstate", ObjectToString(CreateServerState())));
						Send(client, new DataStream("notify::authenticated", string.Empty));

						ClientInfo info = o as ClientInfo;
						// A non-null Tag is what BroadCastingSend checks before sending to a
						// client.
						client.Tag = info;

						if (CompareVersion(info.Version, LiveUpdateManager.Version) < 0)
						{
							PendingResource pr = _server.LiveUpdateManager.NextUpdate(info.Version);
							if (pr != null)
							{
								Send(client, new DataStream("notify::mustupdate", ObjectToString(pr)));
								try
								{
									client.Stop();
								}
								catch{}
							}
						}
					}
					break;
				}

				case "set::provideroptions":
				{
					// Set provider options
					if ((o = ObjectFromStream(typeof(Section), data.Data)) != null)
					{
						Section options = o as Section;
                        // The section replaces any stored one with the same Name, and is applied
                        // to a product provider only if one has that name.
                        _server.LiveUpdateManager.Settings.ProviderSections[options.Name] = options;
						ProductProviderBase provider = _server.LiveUpdateManager.ProductProviders[options.Name];
						if (provider != null)
							provider.SetOptions(_server.LiveUpdateManager.Settings.ProviderSections[options.Name]);
						_server.LiveUpdateManager.Settings.Write();

						BroadCastingSend(new DataStream("get::provideroptions", ObjectToString(options)));
					}
					break;
				}

				case ("set::settings"):
				{
					// Set settings
					if ((o = ObjectFromStream(typeof(Settings), data.Data)) != null)
					{
						Settings settings = o as Settings;

						// Credentials are replaced and re-applied only when the username differs
						// or the stored password does not match.
						if ((_server.LiveUpdateManager.Settings.Username != settings.Username) || !_server.LiveUpdateManager.Settings.CheckPassword(settings.Password))
						{
							_server.LiveUpdateManager.Settings.Username = settings.Username;
							_server.LiveUpdateManager.Settings.Password = settings.Password;

							_server.LiveUpdateManager.ChangeSettings();
						}

						// The network path is recomputed only when the storage path actually
						// changes.
						if (_server.LiveUpdateManager.Settings.StoragePath != settings.StoragePath)
						{
							_server.LiveUpdateManager.Settings.StoragePath = settings.StoragePath;
							_server.LiveUpdateManager.Settings.NetworkStoragePath = Misc.GetNetworkPath(settings.StoragePath);
						}

						if (_server.LiveUpdateManager.Settings.RequirePasswordForPanelAccess !=	settings.RequirePasswordForPanelAccess)
							_server.LiveUpdateManager.Settings.RequirePasswordForPanelAccess = settings.RequirePasswordForPanelAccess;

						if (_server.LiveUpdateManager.Settings.MakeInstallable != settings.MakeInstallable)
							_server.LiveUpdateManager.Settings.MakeInstallable = settings.MakeInstallable;
						if (_server.LiveUpdateManager.Settings.StorageCleanAfterDownload != settings.StorageCleanAfterDownload)
							_server.LiveUpdateManager.Settings.StorageCleanAfterDownload = settings.StorageCleanAfterDownload;

						// The proxy is always overwritten and re-applied, even when it is
						// unchanged.
						_server.LiveUpdateManager.Settings.Proxy = settings.Proxy;
						_server.LiveUpdateManager.ChangeProxySettings();

						_server.LiveUpdateManager.Settings.Write();
						
						// Every authenticated client, including the sender, gets the saved
						// settings.
						BroadCastingSend(new DataStream("get::settings", ObjectToString(_server.LiveUpdateManager.Settings)));
					}
					break;
				}

				case ("set::task"):
				{
					if ((o = ObjectFromStream(typeof(Task), data.Data)) != null)
					{
						Task task = o as Task;
						if (task != null)
						{
							// Values are copied onto the system task with the same Id, and the
							// whole system task list is broadcast.
							task.CopyTo(_server.LiveUpdateManager.Scheduler.SystemTasks[task.Id]);

							BroadCastingSend(new DataStream("get::tasks", ObjectToString(_server.LiveUpdateManager.Scheduler.SystemTasks)));
						}
					}
					break;
				}
				case ("set::resource"):
				{
					if ((o = ObjectFromStream(typeof(PendingResource), data.Data)) != null)
					{
						PendingResource res = o as PendingResource;
						if (res != null)
						{
							// Available resources are searched before stored ones.
							PendingResource sevRes = null;
							if (_server.LiveUpdateManager.AvailableResources[res.Id] != null)
								sevRes = _server.LiveUpdateManager.AvailableResources[res.Id];
							else if (_server.LiveUpdateManager.Storage.Resources[res.Id] != null)
								sevRes = _server.LiveUpdateManager.Storage.Resources[res.Id];

							// Storage is written and clients are notified only when CanInstall
							// really changes.
							if (sevRes != null && sevRes.CanInstall != res.CanInstall)
							{
								sevRes.CanInstall = res.CanInstall;
								_server.LiveUpdateManager.Storage.Write();

								BroadCastingSend(new DataStream("notify::resource", ObjectToString(sevRes.Clone())));
							}
						}
					}
					break;
				}
				case ("exec::task"):
				{
					if ((o = ObjectFromStream(typeof(Task), data.Data)) != null)
					{
						Task task = o as Task;
						if (task != null)
						{
							// System tasks are searched before user tasks; setting Force asks the
							// scheduler to run the task.
							if (_server.LiveUpdateManager.Scheduler.SystemTasks[task.Id] != null)
								_server.LiveUpdateManager.Scheduler.SystemTasks[task.Id].Force = true;
							else if (_server.LiveUpdateManager.Scheduler.Tasks[task.Id] != null)
								_server.LiveUpdateManager.Scheduler.Tasks[task.Id].Force = true;
						}
					}
					break;
				}

				case ("exec::suspend_download"):
				{
					if ((o = ObjectFromStream(typeof(PendingResource), data.Data)) != null)
					{
						// Suspend and abort apply only to resources in the available list; an
						// unknown Id is ignored.
						PendingResource resource = _server.LiveUpdateManager.AvailableResources[(o as PendingResource).Id];
						if (resource != null)
							resource.Suspend();
					}
					break;
				}

				case ("exec::abort_download"):
				{
					if ((o = ObjectFromStream(typeof(PendingResource), data.Data)) != null)
					{
						PendingResource resource = _server.LiveUpdateManager.AvailableResources[(o as PendingResource).Id];
						if (resource != null)
							resource.Abort();
					}
					break;
				}

				case ("exec::delete"):
				{
					if ((o = ObjectFromStream(typeof(PendingResource), data.Data)) != null)
					{
						// Delete looks only in storage, and a full server state is broadcast after
						// it.
						PendingResource resource = _server.LiveUpdateManager.Storage.Resources[(o as PendingResource).Id];
						if (resource != null)
						{
							resource.Delete();
							BroadCastingSend(new DataStream("get::serverstate", ObjectToString(CreateServerState())));
						}
					}
					break;
				}

				case ("exec::download"):
				{
					// Set download resource
					Misc.WriteDebug("exec::download", "Begin");

					if ((o = ObjectFromStream(typeof(PendingResource), data.Data)) != null)
					{
						// Set resource
						PendingResource resource = _server.LiveUpdateManager.AvailableResources[(o as PendingResource).Id];

						if (resource != null)
						{
							try
							{
								Misc.WriteDebug("exec::download", "Resume->Begin");
								resource.Resume();
								Misc.WriteDebug("exec::download", "Resume->End");
							}
							catch (Exception ex)
							{
								Misc.WriteDebug("exec::download", "Resume->Exception");
								resource.ErrorDescription = ex.Message;
								Misc.WriteDebugException("exec::download", ex);

								(o as PendingResource).ErrorDescription = resource.ErrorDescription;

								BroadCastingSend(new DataStream("notify::download_error", ObjectToString(o)));
								BroadCastingSend(new DataStream("notify::resource", ObjectToString(o)));
							}
						}
					}
					break;
				}
			}

			Misc.WriteDebug("LiveUpdateServer.ReceivingData", "Command executed " + data.Command);
		}
	}
}
