/*
 * Rebuilds and refreshes the form's three XPTable grids (scheduled tasks, downloaded storage,
 * available updates), the summary labels beside them, the settings fields and the enabled state of
 * buttons and menus, all from the server state held by _application. Each Refresh* method
 * remembers the first selected row index, clears its model, adds one row per accepted item with
 * that object in Row.Tag, fills it through the matching Update* method, reselects by index and
 * then recomputes the summary labels. The Update* methods find their row again by comparing the Id
 * of the tagged object, write cells with _blockEvents raised, and finish by applying the
 * Enable/Disable rules. Those rules mostly require the panel to be Active and the client
 * connected, and EnableDisableItems reapplies them everywhere, along with toolbar, menu, status
 * bar and service controls. Most methods swallow exceptions, so a failing step leaves the UI
 * partly updated instead of raising.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.ServiceProcess;
using System.Windows.Forms;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.UI;
using SolnoRa.Runtime.Services.Schedulation;
using Stimulsoft.Controls;
using XPTable.Models;
using Task = SolnoRa.Runtime.Services.Schedulation.Task;

namespace SolnoRa.LiveUpdate.UI
{
	public partial class LiveUpdateForm : LiveUpdateFormBase
	{
		#region Metodi d'istanza

		/// <summary>
		/// Rewrites the seven cells of the scheduler row tagged with this task. Dates go into Data,
		/// and null is written when the task has no assigned date or has never run, so the cell
		/// stays empty. Nothing happens if the task is null or has no row yet, so the row must
		/// already be in tmScheduler.
		/// </summary>
		private void UpdateSchedulerTask(Task task)
		{
			try
			{
				// _blockEvents stays raised only while cells change; the finally resets it even
				// when the empty catch swallows an exception.
				this._blockEvents = true;
				if (task != null)
				{
					Row row = this.FindTaskRow(this.tmScheduler, task);
					if (row != null)
					{
						row.Cells[0].Checked = task.Activated;
						row.Cells[1].Text = task.Description;
						if (task.DateAssigned)
						{
							row.Cells[2].Data = task.Date;
						}
						else
						{
							row.Cells[2].Data = null;
						}
						if (task.NeverExecuted)
						{
							row.Cells[3].Data = null;
						}
						else
						{
							row.Cells[3].Data = task.LastDate;
						}
						// Icon cells copy their tooltip from the column model so they match the
						// column header.
						row.Cells[4].Image = this.ilScheduler.Images[0];
						row.Cells[4].ToolTipText = this.cmScheduler.Columns[4].ToolTipText;
						row.Cells[5].Image = this.ilScheduler.Images[1];
						row.Cells[5].ToolTipText = this.cmScheduler.Columns[5].ToolTipText;
						row.Cells[6].Text = task.Note;
						// Enabling is applied last, once the row's tagged task is in place for the
						// CanForce check.
						this.EnableDisableSchedulerRow(row);
					}
				}
			}
			catch
			{
			}
			finally
			{
				this._blockEvents = false;
			}
		}

		/// <summary>
		/// Fills the two summary blocks of the scheduler page: the DOWNLOADMANAGER task drives
		/// labels 1 to 3 and the RESOURCEFINDER task drives labels 4 to 6. Tasks with a null Id are
		/// skipped. The last-run and next-run labels use their own Tag as a format string with one
		/// date placeholder in dd/MM/yyyy HH:mm form. The next-run label is blanked unless the task
		/// is both activated and has a date.
		/// </summary>
		private void RefreshSchedulerState()
		{
			foreach (Task task in this._application.ServerState.Tasks)
			{
				string id;
				if ((id = task.Id) != null)
				{
					// The test is negated: every Id other than the resource-finder one enters here
					// and hits the continue below, so only the resource-finder task reaches the
					// code after this block.
					if (!(id == "::RESOURCEFINDER_TASK::"))
					{
						if (id == "::DOWNLOADMANAGER_TASK::")
						{
							if (task.NeverExecuted)
							{
								this.lblScheduler2.Text = "Mai effettuato.";
							}
							else
							{
								this.lblScheduler2.Text = String.Format(this.lblScheduler2.Tag as string, task.LastDate.ToString("dd/MM/yyyy HH:mm"));
							}
							if (task.DateAssigned && task.Activated)
							{
								this.lblScheduler3.Text = String.Format(this.lblScheduler3.Tag as string, task.Date.ToString("dd/MM/yyyy HH:mm"));
							}
							else
							{
								this.lblScheduler3.Text = String.Empty;
							}
							if (!task.Activated)
							{
								this.lblScheduler1.Text = "I download automatici sono disattivati.";
							}
							else if (task.Mode == TaskStartModes.Custom)
							{
								// The interval combines both custom fields and then truncates:
								// CustomHours 2 and CustomMinute 90 give 1.5 + 2 = 3.5, shown as
								// "ogni 3 ore".
								var hours = task.CustomMinute / 60d + task.CustomHours;
								this.lblScheduler1.Text = String.Format("Scarica immediatamente verificando ogni {0} ore.", (int) hours);
							}
							else
							{
								var giorno = String.Empty;
								// A task that is not weekly is described as daily;
								// otherwise the weekday of Date names the recurrence.
								if (task.Mode != TaskStartModes.weekly)
								{
									giorno = "tutti i giorni";
								}
								else
								{
									switch (task.Date.DayOfWeek)
									{
										case DayOfWeek.Sunday:
											giorno = "ogni domenica";
											break;
										case DayOfWeek.Monday:
											giorno = "ogni lunedì";
											break;
										case DayOfWeek.Tuesday:
											giorno = "ogni martedì";
											break;
										case DayOfWeek.Wednesday:
											giorno = "ogni mercoledì";
											break;
										case DayOfWeek.Thursday:
											giorno = "ogni giovedì";
											break;
										case DayOfWeek.Friday:
											giorno = "ogni venerdì";
											break;
										case DayOfWeek.Saturday:
											giorno = "ogni sabato";
											break;
									}
								}
								// Only the hour of Date is shown, padded to two digits with ".00"
								// appended, so a weekly task on a Monday at 7:45 reads "Scarica
								// ogni lunedì alle 07.00."
								this.lblScheduler1.Text = String.Format("Scarica {0} alle {1}.00.", giorno, task.Date.Hour.ToString("00"));
							}
						}
						continue;
					}
					// Reached only for the resource-finder task.
					if (task.NeverExecuted)
					{
						this.lblScheduler5.Text = "Mai effettuata.";
					}
					else
					{
						this.lblScheduler5.Text = String.Format(this.lblScheduler5.Tag as string, task.LastDate.ToString("dd/MM/yyyy HH:mm"));
					}
					if (task.DateAssigned && task.Activated)
					{
						this.lblScheduler6.Text = String.Format(this.lblScheduler6.Tag as string, task.Date.ToString("dd/MM/yyyy HH:mm"));
					}
					else
					{
						this.lblScheduler6.Text = String.Empty;
					}
					if (!task.Activated)
					{
						this.lblScheduler4.Text = "La verifica automatica è disattivata.";
					}
					else
					{
						// Uses the same hour arithmetic and truncation as the custom download
						// mode, but checks no Mode, so an activated check task always shows an
						// interval.
						var hours = task.CustomMinute / 60d + task.CustomHours;
						this.lblScheduler4.Text = String.Format("Verifica ogni {0} ore.", (int) hours);
					}
				}
			}
		}

		/// <summary>
		/// Counts storage resources of type Installation or Update, and among them those with no
		/// entry in InstalledResources, where the indexer gives null. With no such downloads it
		/// shows a fixed message and clears lblDownloads1. Otherwise lblDownloads2 formats the
		/// total through its Tag, and lblDownloads1 turns red with the not-installed count, or
		/// black with a fixed text when that count is 0. Example: 3 downloads with 1 not installed
		/// give a red line with 1 and a total of 3.
		/// </summary>
		private void RefreshStorageState()
		{
			Int32 nonInstallati = 0;
			Int32 scaricati = 0;
			foreach (PendingResource resource in this._application.ServerState.StorageResources)
			{
				if ((resource.Type == PendingResourceTypes.Installation) || (resource.Type == PendingResourceTypes.Update))
				{
					scaricati += 1;
					if (this._application.ServerState.InstalledResources[resource.Id] == null)
					{
						nonInstallati += 1;
					}
				}
			}
			if (scaricati == 0)
			{
				this.lblDownloads2.Text = "Nessun aggiornamento scaricato.";
				this.lblDownloads1.ForeColor = Color.Black;
				this.lblDownloads1.Text = String.Empty;
				return;
			}
			if (nonInstallati == 0)
			{
				this.lblDownloads1.ForeColor = Color.Black;
				this.lblDownloads1.Text = "Tutti gli aggiornamenti scaricati risultano installati.";
			}
			else
			{
				this.lblDownloads1.ForeColor = Color.Red;
				this.lblDownloads1.Text = String.Format(this.lblDownloads1.Tag.ToString(), nonInstallati);
			}
			this.lblDownloads2.Text = String.Format(this.lblDownloads2.Tag.ToString(), scaricati);
		}

		/// <summary>
		/// Counts available resources of type Installation or Update, the same filter
		/// RefreshAvailableUpdates uses for its rows, and writes the count through
		/// lblDownlodable1's Tag format.
		/// </summary>
		private void RefreshAvalilableState()
		{
			Int32 disponibili = 0;
			foreach (PendingResource resource in this._application.ServerState.AvailableResources)
			{
				if ((resource.Type == PendingResourceTypes.Installation) || (resource.Type == PendingResourceTypes.Update))
				{
					disponibili += 1;
				}
			}
			this.lblDownlodable1.Text = String.Format(this.lblDownlodable1.Tag.ToString(),
				disponibili);
		}

		/// <summary>
		/// Blanks the summary labels; scheduler labels 4 to 6 and the service state label are left
		/// as they are.
		/// </summary>
		private void ClearState()
		{
			this.lblDownloads1.Text = String.Empty;
			this.lblDownloads2.Text = String.Empty;
			this.lblDownlodable1.Text = String.Empty;
			this.lblScheduler1.Text = String.Empty;
			this.lblScheduler2.Text = String.Empty;
			this.lblScheduler3.Text = String.Empty;
			this.lblRemoteConnectionState.Text = String.Empty;
		}

		/// <summary>
		/// Rewrites the eleven storage cells of the row tagged with this resource; the row must
		/// already exist in tmStorage. Column 1 shows the name with the first product line when the
		/// contents have any, and the contents description otherwise.
		/// </summary>
		private void UpdateStorageResource(PendingResource resource)
		{
			try
			{
				this._blockEvents = true;
				if (resource != null)
				{
					Row row = this.FindResourceRow(this.tmStorage, resource);
					if (row != null)
					{
						row.Cells[0].Text = resource.Description;
						if (resource.Contents.ProductLines.Count == 0)
						{
							row.Cells[1].Text = resource.Contents.Description;
						}
						else
						{
							row.Cells[1].Text = String.Format("{0} - {1}", resource.Contents.Name, resource.Contents.ProductLines[0].Description);
						}
						row.Cells[2].Data = resource.ReleaseDate;
						row.Cells[3].Text = "Installa";
						row.Cells[3].ToolTipText = this.cmStorage.Columns[3].ToolTipText;
						row.Cells[4].Image = this.ilStorage.Images[1];
						row.Cells[4].ToolTipText = this.cmStorage.Columns[4].ToolTipText;
						row.Cells[5].Image = this.ilStorage.Images[3];
						row.Cells[5].ToolTipText = this.cmStorage.Columns[5].ToolTipText;
						row.Cells[6].Image = this.ilStorage.Images[4];
						row.Cells[6].ToolTipText = this.cmStorage.Columns[6].ToolTipText;
						row.Cells[7].Image = this.ilStorage.Images[0];
						row.Cells[7].ToolTipText = this.cmStorage.Columns[7].ToolTipText;
						row.Cells[9].Data = resource.Size/1024;
						row.Cells[10].Checked = resource.CanInstall;
						row.Cells[10].ToolTipText = this.cmStorage.Columns[10].ToolTipText;
						// Column 8 has its own method because it depends on InstalledResources,
						// and UpdateIsInstalledColumn() can refresh it for every row without
						// rebuilding the grid.
						this.UpdateIsInstalledColumn(resource);
						this.EnableDisableStorageRow(row);
					}
				}
			}
			catch
			{
			}
			finally
			{
				this._blockEvents = false;
			}
		}

		/// <summary>
		/// Re-evaluates the installed marker for each storage resource; resources filtered out of
		/// the grid have no row and are skipped by the per-resource overload.
		/// </summary>
		private void UpdateIsInstalledColumn()
		{
			foreach (PendingResource resource in this._application.ServerState.StorageResources)
			{
				this.UpdateIsInstalledColumn(resource);
			}
		}

		/// <summary>
		/// Shows image 5 in column 8 when InstalledResources holds the resource's Id, and clears it
		/// otherwise. The 30-pixel left padding is reapplied on every call. Unlike the Update*
		/// methods, this one does not raise _blockEvents.
		/// </summary>
		private void UpdateIsInstalledColumn(PendingResource resource)
		{
			try
			{
				if (resource != null)
				{
					Row row = this.FindResourceRow(this.tmStorage, resource);
					if (row != null)
					{
						row.Cells[8].Padding = new CellPadding(30, 0, 0, 0);
						if (this._application.ServerState.InstalledResources[resource.Id] != null)
						{
							row.Cells[8].Image = this.ilStorage.Images[5];
						}
						else
						{
							row.Cells[8].Image = null;
						}
						row.Cells[8].ToolTipText = this.cmStorage.Columns[8].ToolTipText;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Maps a download state to the Italian text shown in column 4 of the available-updates
		/// grid; any state not listed gives an empty string.
		/// </summary>
		private String TranslateResourceState(PendingResourceStates state)
		{
			String statetext = String.Empty;
			switch (state)
			{
				case PendingResourceStates.Queued:
					statetext = "In coda";
					break;
				case PendingResourceStates.Connecting:
					statetext = "Connessione";
					break;
				case PendingResourceStates.Transferring:
					statetext = "Download in corso";
					break;
				case PendingResourceStates.TransientError:
					statetext = "Errore in download";
					break;
				case PendingResourceStates.Errors:
					statetext = "Errore";
					break;
				case PendingResourceStates.Suspended:
					statetext = "In pausa";
					break;
				case PendingResourceStates.Transferred:
					statetext = "Completato";
					break;
				case PendingResourceStates.Acknowledged:
					statetext = "Confermato";
					break;
				case PendingResourceStates.Cancelled:
					statetext = "Annullato";
					break;
			}
			return statetext;
		}

		/// <summary>
		/// Rewrites the eleven cells of the available-updates row tagged with this resource:
		/// description, product text chosen as in the storage grid, release date, size, state text,
		/// progress, four action icons and the error description. Does nothing if the resource is
		/// null or has no row.
		/// </summary>
		private void UpdateAvailableResource(PendingResource resource)
		{
			try
			{
				this._blockEvents = true;
				if (resource != null)
				{
					Row row = this.FindResourceRow(this.tmAvailableUpdates, resource);
					if (row != null)
					{
						row.Cells[0].Text = resource.Description;
						if (resource.Contents.ProductLines.Count == 0)
						{
							row.Cells[1].Text = resource.Contents.Description;
						}
						else
						{
							row.Cells[1].Text = String.Format("{0} - {1}", resource.Contents.Name, resource.Contents.ProductLines[0].Description);
						}
						row.Cells[2].Data = resource.ReleaseDate;
						row.Cells[3].Data = resource.Size/1000;
						row.Cells[4].Text = this.TranslateResourceState(resource.State);
						row.Cells[5].Data = resource.Progress;
						row.Cells[6].Image = this.ilAvailableUpdates.Images[1];
						row.Cells[6].ToolTipText = this.cmAvailableUpdates.Columns[6].ToolTipText;
						// Column 7 uses image 3 only while the resource is Transferring, so its
						// icon differs during a running transfer.
						switch (resource.State)
						{
							case PendingResourceStates.Transferring:
								row.Cells[7].Image = this.ilAvailableUpdates.Images[3];
								break;
							default:
								row.Cells[7].Image = this.ilAvailableUpdates.Images[0];
								break;
						}
						row.Cells[7].ToolTipText = this.cmAvailableUpdates.Columns[7].ToolTipText;
						row.Cells[8].Image = this.ilAvailableUpdates.Images[2];
						row.Cells[8].ToolTipText = this.cmAvailableUpdates.Columns[8].ToolTipText;
						row.Cells[9].Image = this.ilAvailableUpdates.Images[4];
						row.Cells[9].ToolTipText = this.cmAvailableUpdates.Columns[9].ToolTipText;
						row.Cells[10].Text = resource.ErrorDescription;
						this.EnableDisableAvailableUpdatesRow(row);
					}
				}
			}
			catch
			{
			}
			finally
			{
				this._blockEvents = false;
			}
		}

		/// <summary>
		/// Cell 6 is always enabled, and cell 7 needs Active and a connection. Cell 9 is enabled
		/// only when Active and connected and the tagged resource is Queued, Connecting,
		/// Transferring, Errors or TransientError; any other state disables it. Row.Tag must hold a
		/// PendingResource.
		/// </summary>
		private void EnableDisableAvailableUpdatesRow(Row row)
		{
			row.Cells[6].Enabled = true;
			row.Cells[7].Enabled = this.Active && this._application.IsConnected;
			row.Cells[8].Enabled = this.Active && this._application.IsConnected &&
			                       this._application.ServerState.AvailableResources[(row.Tag as PendingResource).AssociatedResourceId] != null ||
			                       this._application.ServerState.StorageResources[(row.Tag as PendingResource).AssociatedResourceId] != null;
			if (this.Active && this._application.IsConnected)
			{
				switch ((row.Tag as PendingResource).State)
				{
					case PendingResourceStates.Queued:
					case PendingResourceStates.Connecting:
					case PendingResourceStates.Transferring:
					case PendingResourceStates.Errors:
					case PendingResourceStates.TransientError:
						row.Cells[9].Enabled = true;
						break;
					default:
						row.Cells[9].Enabled = false;
						break;
				}
			}
			else
			{
				row.Cells[9].Enabled = false;
			}
		}

		/// <summary>
		/// Cells 0 and 4 need Active and a connection, and cell 5 also needs the tagged task's
		/// CanForce; the other cells keep their state.
		/// </summary>
		private void EnableDisableSchedulerRow(Row row)
		{
			row.Cells[0].Enabled = this.Active && this._application.IsConnected;
			row.Cells[4].Enabled = this.Active && this._application.IsConnected;
			row.Cells[5].Enabled = this.Active && this._application.IsConnected && (row.Tag as Task).CanForce;
		}

		/// <summary>
		/// The install cell 3 depends on Active and the client's CanInstall for the tagged
		/// resource, not on the connection. Cell 4 is always enabled, and cells 6, 7 and 10 need
		/// Active and a connection.
		/// </summary>
		private void EnableDisableStorageRow(Row row)
		{
			row.Cells[3].Enabled = this.Active && this._application.LiveUpdateClient.CanInstall(row.Tag as PendingResource);
			row.Cells[4].Enabled = true;
			row.Cells[5].Enabled = this.Active && this._application.IsConnected && this._application.ServerState.AvailableResources[(row.Tag as PendingResource).AssociatedResourceId] != null ||
			                       this._application.ServerState.StorageResources[(row.Tag as PendingResource).AssociatedResourceId] != null;
			row.Cells[6].Enabled = this.Active && this._application.IsConnected;
			row.Cells[7].Enabled = this.Active && this._application.IsConnected;
			row.Cells[10].Enabled = this.Active && this._application.IsConnected;
		}

		/// <summary>
		/// Reapplies the row rules to all three grids, then sets the credential boxes, enables
		/// controls by Active and connection state, switches the block and connect captions and
		/// status panels 0 and 1, and reads the service state. The whole body sits in one try with
		/// an empty catch, so a failure silently skips every later step.
		/// </summary>
		private void EnableDisableItems()
		{
			try
			{
				foreach (Row row in this.tmScheduler.Rows)
				{
					this.EnableDisableSchedulerRow(row);
				}
				foreach (Row row in this.tmAvailableUpdates.Rows)
				{
					this.EnableDisableAvailableUpdatesRow(row);
				}
				foreach (Row row in this.tmStorage.Rows)
				{
					this.EnableDisableStorageRow(row);
				}
				// The username and password boxes are made read-only whatever the Active state.
				this.txtUsername.ReadOnly = true;
				this.txtPassword.ReadOnly = true;
				this.cmdChange.Enabled = this.Active;
				this.cmdProxy.Enabled = this.Active;
				this.chkRequestPassword.Enabled = this.Active;
				// Each product panel receives both flags and then computes its own enabling in
				// EnableDisable.
				foreach (ProductOptionPanel panel in this._panels)
				{
					panel.Active = this.Active;
					panel.IsConnected = this._application.IsConnected;
					panel.EnableDisable();
				}
				this.toolVerify.Enabled = this.Active && this._application.IsConnected;
				this.mnuVerify.Enabled = this.Active && this._application.IsConnected;
				this.cmdVerify.Enabled = this.Active && this._application.IsConnected;
				this.cmdDownload.Enabled = this.Active && this._application.IsConnected;
				this.toolDownload.Enabled = this.Active && this._application.IsConnected;
				this.mnuDownload.Enabled = this.Active && this._application.IsConnected;
				this.toolDiagnostica.Enabled = this.Active && this._application.IsConnected;
				if (this.Active)
				{
					this.toolActivate.ImageIndex = 5;
					this.toolActivate.Text = "&Blocca";
					this.mnuBlock.Text = "&Blocca pannello";
					this.mnuBlock.Checked = false;
					this.statBar.Panels[1].Text = "Sbloccato";
				}
				else
				{
					this.toolActivate.ImageIndex = 0;
					this.toolActivate.Text = "S&blocca";
					this.mnuBlock.Text = "S&blocca pannello";
					this.mnuBlock.Checked = true;
					this.statBar.Panels[1].Text = "Bloccato";
				}
				if (this._application.IsConnected)
				{
					this.toolConnectionState.ImageIndex = 3;
					this.toolConnectionState.Text = "Dis&connetti";
					this.mnuConnection.Text = "Dis&connetti dal servizio";
					// For example, Hostname "srv" and Port 8080 give "Connesso al servizio su
					// srv:8080."
					this.statBar.Panels[0].Text = String.Concat("Connesso al servizio su ", this._application.LiveUpdateClient.Hostname, ":", this._application.LiveUpdateClient.Port, ".");
				}
				else
				{
					this.toolConnectionState.ImageIndex = 2;
					this.toolConnectionState.Text = "&Connetti";
					this.mnuConnection.Text = "&Connetti al servizio";
					this.statBar.Panels[0].Text = "Disconnesso dal servizio.";
				}
				this.myServiceController.Refresh();
				// Both buttons are disabled before State is read, so if reading it throws they
				// stay disabled.
				this.cmdPlayService.Enabled = false;
				this.cmdStopService.Enabled = false;
				try
				{
					this.cmdPlayService.Enabled = this.Active && this.myServiceController.State == ServiceState.Stopped;
					this.cmdStopService.Enabled = this.Active && this.myServiceController.State == ServiceState.Running;
				}
				catch
				{
				}
				try
				{
					// Any state other than Running or Stopped shows as not available; an exception
					// while reading State gives the same text with a trailing period.
					switch (this.myServiceController.State)
					{
						case ServiceState.Running:
							this.lblServiceState.Text = "Servizio attivo";
							this.lblServiceState.ForeColor = Color.Blue;
							break;
						case ServiceState.Stopped:
							this.lblServiceState.Text = "Servizio arrestato";
							this.lblServiceState.ForeColor = Color.Red;
							break;
						default:
							this.lblServiceState.Text = "Servizio non disponibile";
							this.lblServiceState.ForeColor = Color.Red;
							break;
					}
				}
				catch
				{
					this.lblServiceState.Text = "Servizio non disponibile.";
					this.lblServiceState.ForeColor = Color.Red;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Rebuilds tmScheduler with one seven-cell row per task in ServerState.Tasks, keeping
		/// layout suspended, then restores the selection and refreshes the summary labels.
		/// </summary>
		private void RefreshTask()
		{
			try
			{
				this.tableScheduler.SuspendLayout();
				Int32 selectedItem = -1;
				if (this.tmScheduler.Selections.SelectedItems.Length > 0)
				{
					selectedItem = this.tmScheduler.Selections.SelectedItems[0].Index;
				}
				// The selected index is taken before clearing and rows are rebuilt in list order,
				// so reselecting by index picks whatever task now sits there. A previous selection
				// at index 2 reselects cells 0 to 5 of row 2.
				this.tmScheduler.Rows.Clear();
				foreach (Task task in this._application.ServerState.Tasks)
				{
					Row row = new Row();
					row.Cells.Add(new Cell());
					row.Cells.Add(new Cell());
					row.Cells.Add(new Cell());
					row.Cells.Add(new Cell());
					row.Cells.Add(new Cell());
					row.Cells.Add(new Cell());
					row.Cells.Add(new Cell());
					row.Tag = task;
					this.tmScheduler.Rows.Add(row);
					// The row is tagged and added before UpdateSchedulerTask because that method
					// finds the row through FindTaskRow.
					this.UpdateSchedulerTask(task);
				}
				if (selectedItem >= 0)
				{
					this.tmScheduler.Selections.SelectCells(selectedItem, 0, selectedItem, 5);
				}
				this.RefreshSchedulerState();
			}
			catch
			{
			}
			finally
			{
				// ResumeLayout runs in the finally, so layout resumes even when the rebuild fails.
				this.tableScheduler.ResumeLayout(true);
			}
		}

		/// <summary>
		/// Rebuilds tmStorage: a stored resource gets an eleven-cell row only if it is of type
		/// Update or Installation and either optShowAllDownloads is checked or it is not installed.
		/// The selection is restored over columns 0 to 6. The summary counts every download of
		/// those types, whatever the show-all filter.
		/// </summary>
		private void RefreshStorage()
		{
			try
			{
				this.tableStorage.SuspendLayout();
				Int32 selectedItem = -1;
				if (this.tmStorage.Selections.SelectedItems.Length > 0)
				{
					selectedItem = this.tmStorage.Selections.SelectedItems[0].Index;
				}
				this.tmStorage.Rows.Clear();
				foreach (PendingResource resource in this._application.ServerState.StorageResources)
				{
					if (this.optShowAllDownloads.Checked || (this._application.ServerState.InstalledResources[resource.Id] == null))
					{
						switch (resource.Type)
						{
							case PendingResourceTypes.Update:
							case PendingResourceTypes.Installation:
								break;
							default:
								// This continue moves to the next resource in the foreach, so
								// other types get no row.
								continue;
						}
						Row row = new Row();
						row.Cells.Add(new Cell());
						row.Cells.Add(new Cell());
						row.Cells.Add(new Cell());
						row.Cells.Add(new Cell());
						row.Cells.Add(new Cell());
						row.Cells.Add(new Cell());
						row.Cells.Add(new Cell());
						row.Cells.Add(new Cell());
						row.Cells.Add(new Cell());
						row.Cells.Add(new Cell());
						row.Cells.Add(new Cell());
						row.Tag = resource;
						this.tmStorage.Rows.Add(row);
						this.UpdateStorageResource(resource);
					}
				}
				if (selectedItem >= 0)
				{
					this.tmStorage.Selections.SelectCells(selectedItem, 0, selectedItem, 6);
				}
				this.RefreshStorageState();
			}
			catch
			{
			}
			finally
			{
				this.tableStorage.ResumeLayout(true);
			}
		}

		/// <summary>
		/// Rebuilds tmAvailableUpdates with an eleven-cell row for each Update or Installation
		/// resource, silently skipping other types, and restores the selection over columns 0 to 8
		/// before refreshing the count label.
		/// </summary>
		private void RefreshAvailableUpdates()
		{
			try
			{
				this.tableAvailableUpdates.SuspendLayout();
				Int32 selectedItem = -1;
				if (this.tmAvailableUpdates.Selections.SelectedItems.Length > 0)
				{
					selectedItem = this.tmAvailableUpdates.Selections.SelectedItems[0].Index;
				}
				this.tmAvailableUpdates.Rows.Clear();
				foreach (PendingResource resource in this._application.ServerState.AvailableResources)
				{
					switch (resource.Type)
					{
						case PendingResourceTypes.Update:
						case PendingResourceTypes.Installation:
							Row row = new Row();
							row.Cells.Add(new Cell());
							row.Cells.Add(new Cell());
							row.Cells.Add(new Cell());
							row.Cells.Add(new Cell());
							row.Cells.Add(new Cell());
							row.Cells.Add(new Cell());
							row.Cells.Add(new Cell());
							row.Cells.Add(new Cell());
							row.Cells.Add(new Cell());
							row.Cells.Add(new Cell());
							row.Cells.Add(new Cell());
							row.Tag = resource;
							this.tmAvailableUpdates.Rows.Add(row);
							this.UpdateAvailableResource(resource);
							break;
					}
				}
				if (selectedItem >= 0)
				{
					this.tmAvailableUpdates.Selections.SelectCells(selectedItem, 0, selectedItem, 8);
				}
				this.RefreshAvalilableState();
			}
			catch
			{
			}
			finally
			{
				this.tableAvailableUpdates.ResumeLayout(true);
			}
		}

		/// <summary>
		/// Loads the settings into the fields and gives each product panel the provider section
		/// keyed by its product name. A failure for one panel, such as a missing section, is
		/// swallowed so the remaining panels still load.
		/// </summary>
		private void RefreshSettings()
		{
			this.txtUsername.Text = this._application.ServerState.Settings.Username;
			// The password box always receives a fixed text; the stored password is not read here.
			this.txtPassword.Text = "scemochilegge";
			this.txtUrl.Text = this._application.ServerState.Settings.Url;
			this.chkRequestPassword.Checked = this._application.ServerState.Settings.RequirePasswordForPanelAccess;
			foreach (ProductOptionPanel panel in this._panels)
			{
				try
				{
					panel.ProviderSection = this._application.ServerState.Settings.ProviderSections[panel.Product.Name];
					panel.Redraw();
				}
				catch
				{
				}
			}
			try
			{
				// The remote connection label follows ServerState.IsConnected, which is separate
				// from the _application.IsConnected used for enabling.
				if (this._application.ServerState.IsConnected)
				{
					this.statBar.Panels[2].Text = "Servizio connesso ed attivo.";
					this.lblRemoteConnectionState.ForeColor = Color.Black;
				}
				else
				{
					this.statBar.Panels[2].Text = "Servizio disconnesso.";
					this.lblRemoteConnectionState.ForeColor = Color.Red;
				}
				this.lblRemoteConnectionState.Text = this.statBar.Panels[2].Text;
			}
			catch
			{
			}
			try
			{
				// The controller's machine name is the resolved host name of the server, falling
				// back to the raw server string if resolution throws.
				this.myServiceController.MachineName = Dns.Resolve(this._application.ServerInformation.Server).HostName;
			}
			catch
			{
				try
				{
					this.myServiceController.MachineName = this._application.ServerInformation.Server;
				}
				catch
				{
				}
			}
			try
			{
				// _localhost is true when the local machine's resolved name matches the
				// controller's machine name, ignoring case, and defaults to true if resolution
				// fails. It is computed before "localhost" is rewritten below.
				this._localhost = String.Compare(Dns.Resolve(Dns.GetHostName()).HostName, this.myServiceController.MachineName, true) == 0;
			}
			catch
			{
				this._localhost = true;
			}
			// A machine name of "localhost", in any letter case, is replaced by ".".
			switch (this.myServiceController.MachineName.ToLower())
			{
				case "localhost":
					this.myServiceController.MachineName = ".";
					break;
			}
			this.txtServer.Text = this._application.ServerInformation.Server;
			this.txtDownloadPath.Text = this._application.ServerState.Settings.NetworkStoragePath;
			foreach (ProductOptionPanel panel in this._panels)
			{
				panel.IsLocalhost = this._localhost;
			}
		}

		/// <summary>
		/// Scans the model rows linearly and returns the first row whose tagged Task has the same
		/// Id, or null for a null task or no match. A row whose Tag is not a Task throws inside the
		/// loop, and the whole search then returns null.
		/// </summary>
		private Row FindTaskRow(TableModel model, Task task)
		{
			Row result = null;
			try
			{
				if (task != null)
				{
					foreach (Row row in model.Rows)
					{
						if ((row.Tag as Task).Id == task.Id)
						{
							result = row;
							break;
						}
					}
				}
			}
			catch
			{
				return null;
			}
			return result;
		}

		/// <summary>
		/// Same search as FindTaskRow, matching on the Id of the tagged PendingResource; a row with
		/// a different Tag type makes the search return null.
		/// </summary>
		private Row FindResourceRow(TableModel model, PendingResource resource)
		{
			Row result = null;
			try
			{
				if (resource != null)
				{
					foreach (Row row in model.Rows)
					{
						if ((row.Tag as PendingResource).Id == resource.Id)
						{
							result = row;
							break;
						}
					}
				}
			}
			catch
			{
				return null;
			}
			return result;
		}

		#endregion
	}
}
