using DevComponents.DotNetBar;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.UI;
using SolnoRa.LiveUpdate.Runtime;
using SolnoRa.Runtime.Services.Schedulation;
using Stimulsoft.Controls;
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;
using XPTable.Events;
using XPTable.Models;

namespace SolnoRa.LiveUpdate.UI
{
	public partial class LiveUpdateForm : LiveUpdateFormBase
	{
		/// <summary>
		/// Colonne della tabella degli aggiornamenti disponibili.
		/// </summary>
		private static class AvailableUpdatesColumns
		{
			/// <summary>
			/// These indices must match the column order of the available updates table. The button
			/// handlers dispatch on e.Column against these values.
			/// </summary>
			public const int ActionInfo = 6;
			public const int ActionDownload = 7;
			public const int ActionViewDocument = 8;
			public const int ActionCancel = 9;
		}

		/// <summary>
		/// Colonne della tabella dello Storage.
		/// </summary>
		private static class StorageColumns
		{
			/// <summary>
			/// These indices must match the storage table columns. ActionCanInstall is the checkbox
			/// column handled in tableStorage_CellCheckChanged.
			/// </summary>
			public const int ActionInstall = 3;
			public const int ActionInfo = 4;
			public const int ActionDocument = 5;
			public const int ActionExport = 6;
			public const int ActionDelete = 7;
			public const int ActionCanInstall = 10;
		}

		/// <summary>
		/// Colonne della tabella dello Scheduler.
		/// </summary>
		private static class SchedulerColumns
		{
			/// <summary>
			/// ActionScheduled is the checkbox column that toggles Task.Activated. ActionEdit and
			/// ActionNow are button columns.
			/// </summary>
			public const int ActionScheduled = 0;
			public const int ActionEdit = 4;
			public const int ActionNow = 5;
		}

		#region Poppers

		/// <summary>
		/// Manipolatore della pressione dei bottoni nella tabella degli aggiornamenti disponibili.
		/// </summary>
		/// <param name="sender">Tabella sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void tableAvailableUpdates_CellButtonClicked(object sender, CellButtonEventArgs e)
		{
			try
			{
				PendingResource resource = e.Cell.Row.Tag as PendingResource;
				if (resource != null)
				{
					switch (e.Column)
					{
						case AvailableUpdatesColumns.ActionInfo:
							using (ResourceInfoForm frm = new ResourceInfoForm(_application, resource))
							{
								_application.ShowDialog(frm);
							}
							break;

						case AvailableUpdatesColumns.ActionDownload:
							if (Active)
							{
								_application.LiveUpdateClient.Request(resource, ResourceRequests.Download);
							}
							break;

						case AvailableUpdatesColumns.ActionViewDocument:
							{
								// If the associated document is already in the storage, it is
								// opened directly. Otherwise, when the panel is unlocked, a
								// download is requested and a wait dialog keyed on the document Id
								// is shown. LiveUpdateClient_DownloadComplete then opens the
								// document.
								if (_application.LiveUpdateClient.ServerState.StorageResources[resource.AssociatedResourceId] != null)
								{
									PendingResource storedDocument = _application.ServerState.StorageResources[resource.AssociatedResourceId];
									if (storedDocument != null)
									{
										ViewResource(storedDocument);
									}
								}
								else
								{
									if (Active)
									{
										PendingResource localDocument = _application.ServerState.AvailableResources[resource.AssociatedResourceId];
										if (localDocument != null)
										{
											_application.LiveUpdateClient.Request(localDocument, ResourceRequests.Download);
											try
											{
												_formWait = new FormWait();
												_formWait.Description = "Scarica del documento '" + localDocument.Description + "'";
												_formWait.Motivation = localDocument.Id;
												_application.ShowDialog(_formWait);
											}
											catch { }
										}
									}
								}
							}
							break;

						case AvailableUpdatesColumns.ActionCancel:
							if (Active)
							{
								if (_application.Question("Si vuole annullare il download di '" + resource.Description + "'?"))
								{
									_application.LiveUpdateClient.Request(resource, ResourceRequests.Abort);
								}
							}
							break;
					}
				}
			}
			catch (Exception ex)
			{
				_application.Exclamation(ex.Message);
			}
		}

		/// <summary>
		/// Manipolatore della pressione dei bottoni nella tabella dello Storage.
		/// </summary>
		/// <param name="sender">Tabella sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void tableStorage_CellButtonClicked(object sender, CellButtonEventArgs e)
		{
			try
			{
				PendingResource resource = e.Cell.Row.Tag as PendingResource;
				if (resource != null)
				{
					switch (e.Column)
					{
						case StorageColumns.ActionInstall:
							if (Active)
							{
								// The install state is refreshed and waited for before the
								// confirmation is built, so the "already installed" check below
								// uses current data.
								DoRefreshInstallState();

								string message = "Si è sicuri di voler proseguire con l'installazione di\r\n\r\n\t- " + resource.Description + "?";
								if (!resource.CanInstall)
								{
									message += "\r\n\r\nNB: L'aggiornamento è impostato come da NON installare.";
								}

								if (this._application.ServerState.InstalledResources[resource.Id] != null)
								{
									message += "\r\n\r\nNB: L'aggiornamento risulta già installato.";
								}

								if (_application.Question(message))
								{
									// The installation itself runs in frm_OnStart while the wait
									// dialog is open. The storage refresh is requested only after
									// the dialog returns.
									using (AsyncFormWait frm = new AsyncFormWait())
									{
										frm.Description = "Installazione di '" + resource.Description + "'";
										frm.OnStart += new StartHandler(frm_OnStart);
										frm.Tag = resource;
										_application.ShowDialog(frm);
										_application.LiveUpdateClient.Request(RequestActions.RefreshInstalledResources);
									}
								}
							}
							break;

						case StorageColumns.ActionInfo:
							using (ResourceInfoForm frm = new ResourceInfoForm(_application, resource))
							{
								_application.ShowDialog(frm);
							}
							break;

						case StorageColumns.ActionDocument:
							{
								if (_application.LiveUpdateClient.ServerState.StorageResources[resource.AssociatedResourceId] != null)
								{
									PendingResource storedDocument = _application.ServerState.StorageResources[resource.AssociatedResourceId];
									if (storedDocument != null)
									{
										ViewResource(storedDocument);
									}
								}
								else
								{
									if (Active)
									{
										PendingResource localDocument = _application.ServerState.AvailableResources[resource.AssociatedResourceId];
										if (localDocument != null)
										{
											_application.LiveUpdateClient.Request(localDocument, ResourceRequests.Download);
											try
											{
												_formWait = new FormWait();
												_formWait.Description = "Scarica del documento '" + localDocument.Description + "'";
												_formWait.Motivation = localDocument.Id;
												_application.ShowDialog(_formWait);
											}
											catch { }
										}
									}
								}
							}
							break;

						case StorageColumns.ActionExport:
							if (Active)
							{
								using (SaveFileDialog dialog = new SaveFileDialog())
								{
									// Builds the save dialog filter from the resource. For
									// example, Description "Patch" with Name "a.zip" gives "Patch
									// (*.zip)|*.zip".
									dialog.Filter = string.Format("{0} (*{1})|*{1}", resource.Description, Path.GetExtension(resource.Name));
									dialog.FileName = resource.Name;
									if (dialog.ShowDialog(this) == DialogResult.OK)
									{
										try
										{
											PendingResourceCollection resources = new PendingResourceCollection(_application.LiveUpdateClient.GetStorage());
											resources.Add(resource);
											// The third argument allows an existing file at the
											// chosen path to be overwritten.
											File.Copy(resource.NetworkFullPath, dialog.FileName, true);
										}
										catch (Exception error)
										{
											_application.Exclamation(error.Message);
										}
									}
								}
							}
							break;

						case StorageColumns.ActionDelete:
							if (Active)
							{
								if (_application.Question("Si è sicuri di voler cancellare definitivamente l'aggiornamento '" + resource.Description + "'?"))
								{
									_application.LiveUpdateClient.Request(resource, ResourceRequests.Delete);
								}
							}
							break;
					}
				}
			}
			catch (Exception error)
			{
				_application.Exclamation(error.Message);
			}
		}

		private void ViewResource(PendingResource resource)
		{
			using (AsyncFormWait frm = new AsyncFormWait())
			{
				frm.Description = "Visualizzazione di '" + resource.Description + "'";
				frm.OnStart += new StartHandler(frmDocument_OnStart);
				frm.Tag = resource;
				_application.ShowDialog(frm);
			}
		}

		/// <summary>
		/// Indica se la finestra di configurazione è attiva oppure bloccata.
		/// In attesa passiva (Blocked) è impossibile interagire con la finestra, il
		/// cui stato viene aggiornato dalle informazioni ricevute dal Client.
		/// In attesa attiva (Active) è possibile interagire sulla finestra.
		/// </summary>
		private bool Active
		{
			get { return _active; }
			set { _active = value; }
		}

		/// <summary>
		/// Cambio stato di blocco della finestra di configurazione.
		/// </summary>
		/// <param name="sender">Bottone sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void toolActivate_Click(object sender, EventArgs e)
		{
			// When the panel is currently unlocked, a connection attempt is made first. Any
			// failure is swallowed inside TryConnectToService.
			if (_active)
			{
				TryConnectToService();
			}

			// Pushed has already been toggled by the time this runs. Pushed true means locked and
			// false means unlocked, and _active is always set to the opposite of Pushed. This
			// branch is the unlock request.
			if (!toolActivate.Pushed)
			{
				if (_application.LiveUpdateClient.Authenticating)
				{
					// Flipping Pushed back undoes the toggle, so the button matches the unchanged
					// lock state. The same undo is done when the login is cancelled.
					toolActivate.Pushed = !toolActivate.Pushed;
					_application.Exclamation("Si stanno scaricando le informazioni dal server.\r\nL'operazione richiederà alcuni secondi.\r\nRiprovare successivamente.");
				}
				else if (_application.ServerState.Settings.Username.Length == 0 || !_application.ServerState.Settings.RequirePasswordForPanelAccess)
				{
					_active = !toolActivate.Pushed;
				}
				else
				{
					using (LoginForm frm = new LoginForm(_application))
					{
						_application.ShowDialog(frm);
						if (!frm.Canceled)
						{
							_active = !toolActivate.Pushed;
						}
						else
						{
							toolActivate.Pushed = !toolActivate.Pushed;
						}
					}
				}
			}
			else
			{
				_active = !toolActivate.Pushed;
			}

			EnableDisableItems();
		}

		/// <summary>
		/// Manipolatore del cambio stato dei CheckBox nella tabella dello Storage.
		/// </summary>
		/// <param name="sender">Tabella sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void tableStorage_CellCheckChanged(object sender, CellCheckBoxEventArgs e)
		{
			// Blocca l'evento durane il refresh dei controlli.
			if (_blockEvents) return;

			try
			{
				PendingResource resource = e.Cell.Row.Tag as PendingResource;
				if (resource != null)
				{
					switch (e.Column)
					{
						case StorageColumns.ActionCanInstall:
							if (this.Active)
							{
								// Only the CanInstall flag is changed locally before the Update
								// request is sent. Exceptions are swallowed, so a failed request
								// leaves the checkbox as the user set it.
								resource.CanInstall = e.Cell.Checked;
								_application.LiveUpdateClient.Request(resource, ResourceRequests.Set);
							}
							break;
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Manipolatore del cambio di testo sul controllo Password.
		/// </summary>
		/// <param name="sender">Controllo sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void txtPassword_TextChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Operazioni di cambio account.
		/// </summary>
		/// <param name="sender">Bottone sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void toolConnection_Click(object sender, EventArgs e)
		{
			_application.ShowServerSelection();
			RefreshSettings();
			EnableDisableItems();
		}
		#endregion

		#region Events

		/// <summary>
		/// Evento di Aggiornamento da parte dell'API di Smart Update.
		/// </summary>
		/// <param name="sender">Oggetto sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void LiveUpdateClient_Update(object sender, LiveUpdateClientEventArgs e)
		{
			// Server events can be raised off the UI thread. The refresh is marshalled onto the
			// form's thread with a blocking Invoke, so the client waits until the tables are
			// rebuilt.
			if (base.InvokeRequired)
			{
				base.Invoke(new UpdateDelegate(this.InnerRefreshTabs));
				return;
			}
			this.InnerRefreshTabs();
		}
		/// <summary>
		/// Refreshes every tab from the current server state. EnableDisableItems runs last so the
		/// enabled flags reflect the rows just loaded.
		/// </summary>
		internal void InnerRefreshTabs()
		{
			RefreshAvailableUpdates();
			RefreshStorage();
			RefreshTask();
			RefreshSettings();
			EnableDisableItems();
		}

		private void LiveUpdateClient_Connected(object sender, LiveUpdateClientEventArgs e)
		{
			// Forces the button to the pushed state before the shared handler runs. That handler
			// then takes its else branch, which sets _active to false, so every new connection
			// starts with the panel locked.
			toolActivate.Pushed = true;
			toolActivate_Click(sender, e);
		}

		private void LiveUpdateClient_Disconnected(object sender, LiveUpdateClientEventArgs e)
		{
			EnableDisableItems();
		}

		/// <summary>
		/// Invio delle comunicazioni di avanzamento scaricamento ed installazione aggiornamento.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LiveUpdateClient_ResourceUpdate(object sender, LiveUpdateClientResourceEventArgs e)
		{
			try
			{
				// A resource whose contents carry the configured product name is an update of the
				// server itself, so the user is notified. Any exception in this check is ignored.
				if (e.Resource.Contents != null && e.Resource.Contents.Name == _application.ServerState.Settings.ProductName)
				{
					Notify("Il server sta eseguendo l'aggiornamento:\r\n\t- " + e.Resource.Description + "\r\nL'operazione potrebbe richiedere alcuni minuti.");
				}
			}
			catch { }

			// Aggiorna la sezione Disponibili.
			UpdateAvailableResource(e.Resource);

			// Aggiorna la sezione Storage.
			UpdateStorageResource(e.Resource);

			// Aggiorna lo stato degli aggiornamenti disponibili.
			RefreshAvalilableState();

			// Aggiorna lo stato degli aggiornamenti installabili.
			RefreshStorageState();
		}

		/// <summary>
		/// Notifica delle operazioni da eseguire su un task.
		/// </summary>
		/// <param name="sender">Tabella sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void tableScheduler_CellButtonClicked(object sender, CellButtonEventArgs e)
		{
			try
			{
				Task task = e.Cell.Row.Tag as Task;
				if (task != null)
				{
					switch (e.Column)
					{
						case SchedulerColumns.ActionEdit:
							if (Active)
							{
								ShowTaskOptions(task);
							}
							break;

						case SchedulerColumns.ActionNow:
							if (Active)
							{
								_application.LiveUpdateClient.Request(task, TaskRequests.Execute);
								try
								{
									_formWait = new FormWait();
									_formWait.Description = task.Description;
									_formWait.Motivation = task.Id;
									_application.ShowDialog(_formWait);
								}
								catch { }
							}
							break;
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Cambio cartella sorgente.
		/// </summary>
		/// <param name="sender">Bottone sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void cmdChange_Click(object sender, EventArgs e)
		{
			if (Active)
			{
				using (ChangeAccount frm = new ChangeAccount(_application))
				{
					_application.ShowDialog(frm);
					if (!frm.Canceled)
					{
						_application.LiveUpdateClient.Request(_application.ServerState.Settings, SettingsRequests.Set);
					}
				}
			}
		}

		/// <summary>
		/// Connessione o disconnessione dal server.
		/// </summary>
		/// <param name="sender">Bottone sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void toolConnectionState_Click(object sender, EventArgs e)
		{
			if (!_application.IsConnected)
			{
				try
				{
					_application.Start();
				}
				catch (Exception error)
				{
					// The message includes the server port so the user knows which one to enable
					// on the firewall. After a failed connection, the server selection is
					// reopened.
					_application.Exclamation("Si è verificato un errore nel tentativo di connessione.\r\nErrore: " + error.Message +
						"\r\n\r\nModificare le impostazioni del server o contattare l'amministratore di sistema.\r\n\r\nNB: Il problema potrebbe essere causato da una non corretta configurazione del firewall sulla postazione server, é quindi necessario abilitare la porta " +
						_application.ServerInformation.Port.ToString() + ".");
					_application.ShowServerSelection();
					RefreshSettings();
					EnableDisableItems();
				}
			}
			else
			{
				_application.Stop();
			}
			EnableDisableItems();
		}

		/// <summary>
		/// Tenta la connessione al servizio se non già connessi.
		/// </summary>
		private void TryConnectToService()
		{
			if (!_application.IsConnected)
			{
				try
				{
					_application.Start();
				}
				catch { }
			}
			EnableDisableItems();
		}

		/// <summary>
		/// Visualizza le impostazioni del task indicato.
		/// </summary>
		/// <param name="task">Task da configurare.</param>
		private void ShowTaskOptions(Task task)
		{
			try
			{
				if (task != null)
				{
					DialogBase frm;
					// Only these three task Ids have an options dialog. Any other Id shows a
					// message and returns before any request is sent.
					switch (task.Id)
					{
						case "::EBRIDGEINSTALLER_TASK::":
							frm = new SchedeBridgeInstallerForm(_application, task);
							break;

						case "::DOWNLOADMANAGER_TASK::":
							frm = new SchedDownloadForm(_application, task);
							break;

						case "::RESOURCEFINDER_TASK::":
							frm = new SchedAggForm(_application, task);
							break;

						default:
							_application.Exclamation("Nessun impostazione per questa operazione.");
							return;
					}

					using (frm)
					{
						_application.ShowDialog(frm);
						if (!frm.Canceled)
						{
							// The settings are sent before the task, because the dialogs may
							// change both.
							_application.LiveUpdateClient.Request(_application.ServerState.Settings, SettingsRequests.Set);
							_application.LiveUpdateClient.Request(task, TaskRequests.Set);
							RefreshSchedulerState();
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Doppio click su un task della tabella dello Scheduler.
		/// </summary>
		/// <param name="sender">Tabella sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void tableScheduler_DoubleClick(object sender, EventArgs e)
		{
			try
			{
				// Only the first selected row is used.
				if (Active && tmScheduler.Selections.SelectedItems.Length > 0)
				{
					ShowTaskOptions(tmScheduler.Selections.SelectedItems[0].Tag as Task);
				}
			}
			catch { }
		}

		/// <summary>
		/// Notifica delle operazioni da eseguire su un task.
		/// </summary>
		/// <param name="sender">Tabella sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void tableScheduler_CellCheckChanged(object sender, CellCheckBoxEventArgs e)
		{
			// Blocca l'evento durane il refresh dei controlli.
			if (_blockEvents) return;

			try
			{
				Task task = e.Cell.Row.Tag as Task;
				if (task != null)
				{
					switch (e.Column)
					{
						case SchedulerColumns.ActionScheduled:
							if (this.Active)
							{
								task.Activated = e.Cell.Checked;
								_application.LiveUpdateClient.Request(task, TaskRequests.Set);
							}
							break;
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Cambio stato attivazione Sistema di Aggiornamento.
		/// </summary>
		/// <param name="sender">Menu sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void mnuBlock_Click(object sender, EventArgs e)
		{
			// The pushed state is flipped before the shared handler is called. This makes the menu
			// item behave exactly as if the toolbar button itself had been toggled.
			toolActivate.Pushed = !toolActivate.Pushed;
			toolActivate_Click(sender, e);
		}

		/// <summary>
		/// Cambio stato connessione Sistema di Aggiornamento..
		/// </summary>
		/// <param name="sender">Menu sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void mnuConnection_Click(object sender, EventArgs e)
		{
			toolConnectionState_Click(sender, e);
		}

		/// <summary>
		/// Cambio selezione di server.
		/// </summary>
		/// <param name="sender">Menu sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void mnuServer_Click(object sender, EventArgs e)
		{
			toolConnection_Click(sender, e);
		}

		/// <summary>
		/// Chiude la finestra di configurazione.
		/// </summary>
		/// <param name="sender">Menu sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void mnuExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Visualizza la finestra dell'informazioni su.
		/// </summary>
		/// <param name="sender">Menu sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void mnuAbout_Click(object sender, EventArgs e)
		{
			using (AboutForm frm = new AboutForm())
			{
				_application.ShowDialog(frm);
			}
		}

		/// <summary>
		/// Richiesta di memorizzazione delle impostazioni.
		/// </summary>
		/// <param name="sender">Quale pannello ha fatto la richiesta.</param>
		/// <param name="args">Argomenti dell'evento.</param>
		private void PanelAccepted_Handler(object sender, EventArgs args)
		{
			_application.LiveUpdateClient.Request((sender as ProductOptionPanel).ProviderSection, SectionsRequests.Set);
		}

		/// <summary>
		/// Notifica di messaggio da visualizzare a video.
		/// </summary>
		/// <param name="sender">Quale pannello ha inviato il messaggio.</param>
		/// <param name="message">Messaggio.</param>
		private void PanelMessage_Handler(object sender, string message)
		{
			_application.Information(message);
		}

		/// <summary>
		/// Notifica di messaggio di errore da visualizzare a video.
		/// </summary>
		/// <param name="sender">Quale pannello ha inviato il messaggio di errore.</param>
		/// <param name="message">Messaggio di errore.</param>
		private void PanelError_Handler(object sender, string message)
		{
			_application.Exclamation(message);
		}

		/// <summary>
		/// Verifica di una nuova versione di Smart Update.
		/// </summary>
		/// <param name="sender">Controllo sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void toolVerify_Click(object sender, EventArgs e)
		{
			DoVerify();
		}
		/// <summary>
		/// Esegue la procedura di verifica aggiornamenti su server.
		/// </summary>
		private void DoVerify()
		{
			tabControl1.SelectedTab = tabItem2;

			if (!_application.IsConnected)
			{
				toolConnectionState_Click(toolConnectionState, EventArgs.Empty);
			}
			else
			{
				Task task = _application.ServerState.Tasks["::RESOURCEFINDER_TASK::"];
				if (task != null)
				{
					_application.LiveUpdateClient.Request(task, TaskRequests.Execute);
					try
					{
						_formWait = new FormWait();
						_formWait.Description = task.Description;
						_formWait.Motivation = task.Id;
						_application.ShowDialog(_formWait);
					}
					catch { }
				}
			}
		}
		private void DoRefreshInstallState()
		{
			try
			{
				_formWait = new FormWait();
				_formWait.Description = "Verifica versioni installate";
				// This dialog stays open until a completion or error event arrives whose Id equals
				// this Motivation text; the request goes after it, as the answer can come at once.
				_formWait.Motivation = "RefreshInstallState";
				_application.LiveUpdateClient.Request(RequestActions.RefreshInstalledResources);
				_application.ShowDialog(_formWait);
			}
			catch { }
		}
		/// <summary>
		/// Verifica di una nuova versione di Smart Update.
		/// </summary>
		/// <param name="sender">Menu sorgente.</param>
		/// <param name="e">Argomenti dell'evento.</param>
		private void mnuVerify_Click(object sender, EventArgs e)
		{
			toolVerify_Click(sender, e);
		}

		/// <summary>
		/// Closes any wait dialog or balloon still open, so neither outlives the main form.
		/// </summary>
		private void LiveUpdateForm_Closing(object sender, CancelEventArgs e)
		{
			if (_formWait != null)
			{
				try
				{
					_formWait.Close();
				}
				catch { }
			}

			if (_ballon != null)
			{
				try
				{
					_ballon.Close();
				}
				catch { }
			}
		}

		private void LiveUpdateClient_TaskComplete(object sender, LiveUpdateClientTaskEventArgs e)
		{
			if (_formWait != null)
			{
				// Each wait dialog records in Motivation the Id of the task or resource it waits
				// for. A completion closes the dialog only when the Ids match, so events for
				// unrelated work leave it open.
				if (_formWait.Motivation == e.Task.Id)
				{
					try
					{
						_formWait.Close();
					}
					catch { }

					_formWait = null;
				}
			}
		}

		private void cmdPlayService_Click(object sender, EventArgs e)
		{
			if (Active)
			{
				try
				{
					myServiceController.StartAndWait();
				}
				catch (Exception err)
				{
					_application.Exclamation(err.Message);
				}
				EnableDisableItems();
			}
		}

		private void cmdStopService_Click(object sender, EventArgs e)
		{
			if (Active)
			{
				try
				{
					myServiceController.StopAndWait();
				}
				catch (Exception err)
				{
					_application.Exclamation(err.Message);
				}
				EnableDisableItems();
			}
		}

		/// <summary>
		/// New resources are announced only while a wait dialog is open, and only those of type
		/// Document or Update are counted. For example, 3 such resources give "Sono disponibili
		/// 3 nuovi aggiornamenti:" followed by one line per description. With none, nothing is
		/// shown.
		/// </summary>
		private void LiveUpdateClient_NewResources(object sender, LiveUpdateClientResourcesEventArgs e)
		{
			try
			{
				if (_formWait != null)
				{
					PendingResourceCollection newResources = new PendingResourceCollection();
					foreach (PendingResource resource in e.Resources)
					{
						switch (resource.Type)
						{
							case PendingResourceTypes.Document:
							case PendingResourceTypes.Update:
								newResources.Add(resource);
								break;
						}
					}

					string list = string.Empty;
					string message = string.Empty;
					switch (newResources.Count)
					{
						case 0:
							break;
						case 1:
							message = "1 nuovo aggiornamento disponibile:\r\n";
							break;
						default:
							message = "Sono disponibili " + newResources.Count.ToString() + " nuovi aggiornamenti:\r\n";
							break;
					}

					if (newResources.Count > 0)
					{
						foreach (PendingResource resource in newResources)
						{
							list += "\r\n\t- " + resource.Description;
						}
						_application.Information(message + list);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Invio delle comunicazioni di avanzamento scaricamento ed installazione aggiornamento per il Server.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LiveUpdateClient_ServerUpdate(object sender, LiveUpdateClientResourceEventArgs e)
		{
			Notify("Il server sta eseguendo l'aggiornamento:\r\n\t- " + e.Resource.Description + "\r\nL'operazione potrebbe richiedere alcuni minuti.");
		}

		/// <summary>
		/// Any balloon that is still open is closed first, so at most one notification is open at a
		/// time.
		/// </summary>
		private void Notify(string message)
		{
			try
			{
				if (_ballon != null)
				{
					try { _ballon.Close(); }
					catch { }

					_ballon = null;
				}
				_ballon = new BallonForm(message);
				_application.ShowDialog(_ballon);
			}
			catch { }
		}

		/// <summary>
		/// Runs the installation for the resource stored in the dialog's Tag. A successful
		/// Update gets no message here. A successful Document shows a completion message and
		/// requests a full refresh.
		/// </summary>
		private void frm_OnStart(object sender, EventArgs e)
		{
			try
			{
				AsyncFormWait frm = sender as AsyncFormWait;
				if (_application.LiveUpdateClient.Install(frm.Tag as PendingResource))
				{
					switch ((frm.Tag as PendingResource).Type)
					{
						case PendingResourceTypes.Update:
							break;

						case PendingResourceTypes.Document:
							_application.Information("L'installazione è terminata.");
							_application.LiveUpdateClient.Request(RequestActions.Refresh);
							break;
					}
				}
				else
				{
					_application.Exclamation("Non è stato possibile eseguire l'installazione.");
				}
			}
			catch (Exception error)
			{
				_application.Exclamation(error.Message);
			}
		}

		private void LiveUpdateClient_TaskError(object sender, LiveUpdateClientTaskEventArgs e)
		{
			if (_formWait != null)
			{
				// LastErrorMessage is shown only when it is not empty. The dialog is closed and
				// cleared either way.
				if (_formWait.Motivation == e.Task.Id)
				{
					try
					{
						if (e.Task.LastErrorMessage.Length > 0)
						{
							_application.Exclamation(e.Task.LastErrorMessage);
						}
					}
					catch { }

					try
					{
						_formWait.Close();
					}
					catch { }

					_formWait = null;
				}
			}
		}

		private void tableAvailableUpdates_Click(object sender, EventArgs e)
		{
			// nulla
		}

		/// <summary>
		/// The resource is added to a collection built from the storage, and the item returned by
		/// Add is the one downloaded and launched. If Add returns null, nothing happens.
		/// </summary>
		private void frmDocument_OnStart(object sender, EventArgs e)
		{
			try
			{
				AsyncFormWait frm = sender as AsyncFormWait;
				PendingResourceCollection allResources = new PendingResourceCollection(_application.LiveUpdateClient.GetStorage());
				PendingResource downloadDocument = allResources.Add(frm.Tag as PendingResource);
				if (downloadDocument != null)
				{
					using (DocumentDownloader docDownloader = new DocumentDownloader(downloadDocument))
					{
						if (docDownloader.Prepare())
						{
							// A failed Launch is reported as the PDF reader not being installed.
							if (!docDownloader.Launch())
							{
								_application.Exclamation("Adobe Acrobat Reader non è installato.");
							}
						}
						else
						{
							_application.Exclamation("Si è verificato un errore in fase di scarica del documento.\r\nIl documento non è presente nella cartella sorgente.");
						}
					}
				}
			}
			catch (Exception error)
			{
				_application.Exclamation(error.Message);
			}
		}

		private void LiveUpdateClient_DownloadComplete(object sender, LiveUpdateClientResourceEventArgs e)
		{
			// A match means this download was started by a "view document" action. Once the dialog
			// is closed, the downloaded document is opened straight away.
			if (_formWait != null && _formWait.Motivation == e.Resource.Id)
			{
				try
				{
					_formWait.Close();
				}
				catch { }

				_formWait = null;
				ViewResource(e.Resource);
			}
		}

		private void LiveUpdateClient_DownloadError(object sender, LiveUpdateClientResourceEventArgs e)
		{
			// The download error is shown only for the download this dialog is waiting on. Errors
			// from other downloads are not reported here.
			if (_formWait != null && _formWait.Motivation == e.Resource.Id)
			{
				_application.Exclamation("Si è verificato un errore in fase di scarica del documento\r\n" + e.Resource.ErrorDescription);
				try
				{
					_formWait.Close();
				}
				catch { }
				_formWait = null;
			}
		}
		#endregion

		#region Available updates

		private void mnuAUInfo_Click(object sender, EventArgs e)
		{
			if (tmAvailableUpdates.Selections.SelectedItems.Length > 0)
			{
				Row row = tmAvailableUpdates.Selections.SelectedItems[0];
				// Builds a synthetic button event for the selected row. The handler reads only the
				// row's Tag and the column index, so cell 0 is enough.
				CellButtonEventArgs ea = new CellButtonEventArgs(row.Cells[0], AvailableUpdatesColumns.ActionInfo, row.Index);
				tableAvailableUpdates_CellButtonClicked(sender, ea);
			}
		}

		private void mnuAUDownload_Click(object sender, EventArgs e)
		{
			if (tmAvailableUpdates.Selections.SelectedItems.Length > 0)
			{
				Row row = tmAvailableUpdates.Selections.SelectedItems[0];
				CellButtonEventArgs ea = new CellButtonEventArgs(row.Cells[0], AvailableUpdatesColumns.ActionDownload, row.Index);
				tableAvailableUpdates_CellButtonClicked(sender, ea);
			}
		}

		private void mnuAUDocument_Click(object sender, EventArgs e)
		{
			if (tmAvailableUpdates.Selections.SelectedItems.Length > 0)
			{
				Row row = tmAvailableUpdates.Selections.SelectedItems[0];
				CellButtonEventArgs ea = new CellButtonEventArgs(row.Cells[0], AvailableUpdatesColumns.ActionViewDocument, row.Index);
				tableAvailableUpdates_CellButtonClicked(sender, ea);
			}
		}

		private void contextAvailableUpdates_Popup(object sender, EventArgs e)
		{
			Row row = null;
			if (tmAvailableUpdates.Selections.SelectedItems.Length > 0)
			{
				row = tmAvailableUpdates.Selections.SelectedItems[0];
			}

			// Viewing info needs only a connection and a selection. Download also needs the panel
			// unlocked.
			mnuAUInfo.Enabled = _application.IsConnected && row != null;
			mnuAUDownload.Enabled = Active && _application.IsConnected && row != null;
			// The document item is enabled only when the panel is unlocked and the associated
			// document is either available on a connected server or already in the storage.
			mnuAUDocument.Enabled = Active && row != null &&
				((_application.IsConnected && _application.ServerState.AvailableResources[(row.Tag as PendingResource).AssociatedResourceId] != null) ||
				(Active && _application.ServerState.StorageResources[(row.Tag as PendingResource).AssociatedResourceId] != null));
		}

		#endregion

		#region Storage updates

		private void mnuStorageInfo_Click(object sender, EventArgs e)
		{
			if (tmStorage.Selections.SelectedItems.Length > 0)
			{
				Row row = tmStorage.Selections.SelectedItems[0];
				CellButtonEventArgs ea = new CellButtonEventArgs(row.Cells[0], StorageColumns.ActionInfo, row.Index);
				tableStorage_CellButtonClicked(sender, ea);
			}
		}

		private void mnuStorageDelete_Click(object sender, EventArgs e)
		{
			if (tmStorage.Selections.SelectedItems.Length > 0)
			{
				Row row = tmStorage.Selections.SelectedItems[0];
				CellButtonEventArgs ea = new CellButtonEventArgs(row.Cells[0], StorageColumns.ActionDelete, row.Index);
				tableStorage_CellButtonClicked(sender, ea);
			}
		}

		private void mnuStorageInstall_Click(object sender, EventArgs e)
		{
			if (tmStorage.Selections.SelectedItems.Length > 0)
			{
				Row row = tmStorage.Selections.SelectedItems[0];
				CellButtonEventArgs ea = new CellButtonEventArgs(row.Cells[0], StorageColumns.ActionInstall, row.Index);
				tableStorage_CellButtonClicked(sender, ea);
			}
		}

		private void mnuStorageDocument_Click(object sender, EventArgs e)
		{
			if (tmStorage.Selections.SelectedItems.Length > 0)
			{
				Row row = tmStorage.Selections.SelectedItems[0];
				CellButtonEventArgs ea = new CellButtonEventArgs(row.Cells[0], StorageColumns.ActionDocument, row.Index);
				tableStorage_CellButtonClicked(sender, ea);
			}
		}

		#endregion
	}
}
