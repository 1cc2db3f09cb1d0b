/*
 * Event handlers of the main control-panel form, which turn menu, toolbar, tab and key actions
 * into requests on the live update client held by _application and react to that client's events.
 * Long operations send their request first and then open a modal wait form kept in _formWait. The
 * wait form's Motivation tags which operation it belongs to, and a client event handler closes it
 * only when the Motivation matches its own operation. Diagnostic results pass through
 * _diagnosticReport, which is shown once and then cleared. Several menu commands reuse the table
 * button handlers by building a cell-button event for the selected row.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SolnoRa.Common;

using SolnoRa.Runtime.Services.Schedulation;

using SolnoRa.LiveUpdate.Runtime;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.Diagnostics;

using SolnoRa.LiveUpdate.Common.UI;


namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Il form principale del pannello di controllo di Live Update.
	/// </summary>
	public partial class LiveUpdateForm : LiveUpdateFormBase
	{
		#region Gestori Eventi menu contestuale storage
		/// <summary>
		/// With no selected row, all four items are disabled. Info needs only a connection, delete
		/// also needs Active, and install depends on the client's CanInstall for the row's
		/// PendingResource.
		/// </summary>
		private void contextStorage_Popup(object sender, System.EventArgs e)
		{
			XPTable.Models.Row row = null;
			if (tmStorage.Selections.SelectedItems.Length > 0)
			{
				row = tmStorage.Selections.SelectedItems[0];
			}

			mnuStorageInfo.Enabled = row != null && _application.IsConnected;
			mnuStorageDelete.Enabled = Active && row != null && _application.IsConnected;
			mnuStorageInstall.Enabled = Active && row != null && _application.LiveUpdateClient.CanInstall((row.Tag as PendingResource));
			// Because && binds tighter than ||, this reads as Active && row != null && ((connected
			// && id found in AvailableResources) || (Active && id found in StorageResources)). A
			// resource that is only in local storage can therefore be documented while
			// disconnected.
			mnuStorageDocument.Enabled = Active && row != null
				&& (_application.IsConnected 
				    && _application.ServerState.AvailableResources[(row.Tag as PendingResource).AssociatedResourceId] != null
				    ||  Active && _application.ServerState.StorageResources[(row.Tag as PendingResource).AssociatedResourceId] != null);
		}
		#endregion
		#region Gestori Eventi LiveUpdateForm
		private delegate void UpdateDelegate();

		private void LiveUpdateForm_Load(object sender, System.EventArgs e)
		{
            // Arms the one-time connection check done by the first Activated event.
            this._first = true;
		}

		private void LiveUpdateForm_Activated(object sender, System.EventArgs e)
		{
			if (_first)
			{
                // The flag is cleared before the connection action runs, so an activation raised
                // while that action is running does not start it a second time.
                this._first = false;
				if (!_application.IsConnected)
				{
					toolConnectionState_Click(sender, e);
				}
			}
		}

		#endregion
		#region Gestori Evento mnuHelp
		private void mnuHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
                // Any failure to open help is ignored.
                System.Windows.Forms.Help.ShowHelp(_application.CurrentForm, _application.HelpPath);
			}
			catch
			{
			}
		}

		#endregion
		#region Gestori Eventi statBar
		private void statBar_PanelClick(object sender, System.Windows.Forms.StatusBarPanelClickEventArgs e)
		{
		}

		#endregion
		#region Gestori Eventi toolbar
		private void toolDownload_Click(object sender, System.EventArgs e)
		{
            DoDownload();
		}
		private void DoDownload()
		{
            // The downloadable-updates tab is selected before the confirmation question is asked.
            tabControl1.SelectedTab = tabItem2;
            if(_application.Question("Si vuole eseguire l'operazione di scarica di tutti gli aggiornamenti?"))
            {
                // If the server state has no task under this key, confirming does nothing.
                Task download = _application.ServerState.Tasks["::DOWNLOADMANAGER_TASK::"];
                if(download != null)
                {
                    // The request is sent before the wait form exists, so the dialog only blocks
                    // the UI while the task runs.
                    _application.LiveUpdateClient.Request(download, TaskRequests.Execute);
                    try
                    {
                        _formWait = new FormWait();
                        _formWait.Description = download.Description;
                        // The task id becomes the Motivation, so a handler can recognise this
                        // dialog as belonging to the download, as the diagnostic and install-state
                        // handlers below do with their own tags.
                        _formWait.Motivation = download.Id;
                        _application.ShowDialog(_formWait);
                    }
                    catch 
                    {
                    }
                }
            }
		}
		#endregion

		#region Gestori Eventi mnuDownload
		private void mnuDownload_Click(object sender, System.EventArgs e)
		{
			toolDownload_Click(sender, e);
		}

		#endregion

		#region Gestori Eventi tableAvailableUpdates
		private void tableAvailableUpdates_EditingStopped(object sender, XPTable.Events.CellEditEventArgs e)
		{
			// il contenuto della casella non potrà essere modificato
			e.Cancel = true;
		}
		#endregion

		#region Gestori Evento cmdChangeServer
		private void cmdChangeServer_Click(object sender, System.EventArgs e)
		{
			// Settings and button states are reloaded after the selection dialog, because the
			// target server may have changed.
			_application.ShowServerSelection();
			RefreshSettings();
			EnableDisableItems();
		}
		#endregion

		#region Gestori Evento cmdProxy
		private void cmdProxy_Click(object sender, System.EventArgs e)
		{
			// Proxy settings can only be changed while Active.
			if (Active)
			{
				using (ProxySettingsForm form = new ProxySettingsForm(_application))
				{
					_application.ShowDialog(form);
					if (!form.Canceled)
					{
						// The whole ServerState.Settings object is sent, and only when the dialog
						// was not cancelled.
						_application.LiveUpdateClient.Request(_application.ServerState.Settings, SettingsRequests.Set);
					}
				}
			}
		}
		#endregion

		#region Gestori eventi menu Aggiornamenti
		private void mnuAUAbort_Click(object sender, System.EventArgs e)
		{
			// Determina l'elemento da verificare
			if (tmAvailableUpdates.Selections.SelectedItems.Length > 0)
			{
				XPTable.Models.Row item = tmAvailableUpdates.Selections.SelectedItems[0];
				// A button event is built for the first cell, the ActionCancel column and the row
				// index, so the menu command takes the same path as the cancel button in the row.
				XPTable.Events.CellButtonEventArgs ce = new XPTable.Events.CellButtonEventArgs(item.Cells[0], AvailableUpdatesColumns.ActionCancel, item.Index);
				tableAvailableUpdates_CellButtonClicked(sender, ce);
			}
		}
		#endregion

		#region Gestori eventi menu Contesto in modalità View
		private void mnuExportResource_Click(object sender, System.EventArgs e)
		{
			/* Determina l'elemento da scaricare */
			if (tmStorage.Selections.SelectedItems.Length > 0)
			{
				XPTable.Models.Row item = tmStorage.Selections.SelectedItems[0];
				// This works like the abort menu, but targets the storage table's export button
				// column.
				XPTable.Events.CellButtonEventArgs ce = new XPTable.Events.CellButtonEventArgs(item.Cells[0], StorageColumns.ActionExport, item.Index);
				tableStorage_CellButtonClicked(sender, ce);
			}
		}
		#endregion
		#region Gestori eventi toolbar diagnostica
		/// <summary>
		/// Filled by the DiagnosticReport event, then consumed and set back to null by
		/// ShowDiagnosticReport.
		/// </summary>
		private TestingServiceReport _diagnosticReport;

		private void toolDiagnostica_Click(object sender, System.EventArgs e)
		{
			// Sequence: request the diagnostic, block on a wait form tagged "diagnostic", and let
			// the report event close that form. When ShowDialog returns, the stored report is
			// shown.
			_application.LiveUpdateClient.Request(RequestActions.Diagnostic);
			try
			{
				_formWait = new FormWait();
				_formWait.Description = "Esecuzione diagnostica in corso...";
				_formWait.Motivation = "diagnostic";
				_application.ShowDialog(_formWait);
				ShowDiagnosticReport();
			}
			catch 
			{
			}
		}
		#endregion
		#region Eventi istanza Live update client
		private void LiveUpdateClient_DiagnosticReport(object sender, LiveUpdateClientDiagnosticEventArgs e)
		{
			// Only a wait form opened for diagnostics is closed here, so another pending operation
			// keeps its dialog; the click that opened it shows the report.
			_diagnosticReport = e.Report;
			// When no diagnostic wait form is open, the report is queued onto the form's thread
			// through BeginInvoke instead.
			if (_formWait != null && _formWait.Motivation == "diagnostic")
			{
				try
				{
					_formWait.Close();
				}
				catch {}
				// Clearing the field stops a later event from closing a form that has already been
				// closed.
				_formWait = null;
			}
			else
				this.BeginInvoke(new MethodInvoker(ShowDiagnosticReport));
		}

		/// <summary>
		/// Shows the last diagnostic report, on the form's thread once the wait form has closed.
		/// </summary>
		private void ShowDiagnosticReport()
		{
			// The report is already null when it has been shown by another caller, so each report
			// appears only once.
			if (_diagnosticReport == null) return;
			// Indexed by the numeric value of item.Result. For example, a Result of 2 selects "non
			// superato".
			string[] results = { "-", "superato", "non superato", "interrotto" };
			string text = string.Empty;
			foreach (TestingServiceReportItem item in _diagnosticReport.Items)
				text += item.Description + ": " + results[(int)item.Result] + (item.ErrorMessage.Length > 0 ? " (" + item.ErrorMessage + ")" : "") + "\r\n";
			// Cleared before the message box opens, so a second call made while the box is showing
			// finds nothing to show.
			_diagnosticReport = null;
			_application.Information(text);
		}

		private void LiveUpdateClient_InstalledResourcesUpdate(object sender, LiveUpdateClientEventArgs e)
		{
            try
            {
                // The installed column is refreshed on every event. The wait form is closed only
                // when it was opened with the "RefreshInstallState" tag, and all errors are
                // swallowed.
                this.UpdateIsInstalledColumn();
                if (_formWait != null && _formWait.Motivation == "RefreshInstallState")
                {
                    try
                    {
                        _formWait.Close();
                    }
                    catch { }
                    _formWait = null;
                }
            }
            catch { }
		}
		
		private void LiveUpdateClient_Error(object sender, LiveUpdateClientErrorEventArgs e)
		{
		}
		#endregion
		#region Gestore evento key up del form
		private void LiveUpdateForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F5)
			{
				try
				{
					// F5 asks the client to refresh, and any failure is ignored.
					_application.LiveUpdateClient.Request(RequestActions.Refresh);
				}
				catch
				{
				}
			}
		}
		#endregion

		#region Gestori eventi filtro storage e esecuzione download
		private void chkRequestPassword_CheckedChanged(object sender, System.EventArgs e)
		{
			// A request is sent only when the checkbox differs from the server setting, so setting
			// the box to the value it already holds sends nothing.
			if (_application.ServerState.Settings.RequirePasswordForPanelAccess != this.chkRequestPassword.Checked)
			{
				_application.ServerState.Settings.RequirePasswordForPanelAccess = this.chkRequestPassword.Checked;
				_application.LiveUpdateClient.Request(_application.ServerState.Settings, SettingsRequests.Set);
			}
		}


		private void optNotAlreadyInstalled_CheckedChanged(object sender, System.EventArgs e)
		{
			// Both filter options rebuild the storage list from the current selection.
			RefreshStorage();
		}

		private void optShowAllDownloads_CheckedChanged(object sender, System.EventArgs e)
		{
			RefreshStorage();
		}
        #endregion

		#region Gestore Eventi Tabs
		private void cmdGoToScheduler_Click(object sender, System.EventArgs e)
		{
			// Each navigation button selects a fixed tab page.
			this.tabControl1.SelectedTab = tabItem3;
		}

		private void cmdGoToSettings_Click(object sender, System.EventArgs e)
		{
			this.tabControl1.SelectedTab = tabItem4;
		}

		private void cmdGoToDownloads_Click(object sender, System.EventArgs e)
		{
			this.tabControl1.SelectedTab = tabItem1;
		}

		private void cmdGoToDownloadable_Click(object sender, System.EventArgs e)
		{
			this.tabControl1.SelectedTab = tabItem2;
		}

		private void cmdVerify_Click(object sender, System.EventArgs e)
		{
			DoVerify();
		}

		private void cmdDownload_Click(object sender, System.EventArgs e)
		{
			// This shares DoDownload with the toolbar button, so both show the same confirmation
			// and wait form.
			DoDownload();
		}
		#endregion
	}
}
