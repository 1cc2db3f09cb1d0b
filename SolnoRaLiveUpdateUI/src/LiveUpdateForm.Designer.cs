using System;
using System.Drawing;
using System.Windows.Forms;
using XPTable.Models;

namespace SolnoRa.LiveUpdate.UI
{
	partial class LiveUpdateForm
	{
		#region Codice generato da Progettazione Windows Form
		/// <summary>
		/// Metodo necessario per il supporto della finestra di progettazione. Non modificare
		/// il contenuto del metodo con l'editor di codice.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.MenuFile = new System.Windows.Forms.MenuItem();
			this.mnuConnection = new System.Windows.Forms.MenuItem();
			this.mnuServer = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuVerify = new System.Windows.Forms.MenuItem();
			this.mnuDownload = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mnuBlock = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.MenuHelp = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.contextAvailableUpdates = new System.Windows.Forms.ContextMenu();
			this.mnuAUInfo = new System.Windows.Forms.MenuItem();
			this.mnuAUDownload = new System.Windows.Forms.MenuItem();
			this.mnuAUAbort = new System.Windows.Forms.MenuItem();
			this.mnuAUDocument = new System.Windows.Forms.MenuItem();
			this.contextStorage = new System.Windows.Forms.ContextMenu();
			this.mnuStorageInfo = new System.Windows.Forms.MenuItem();
			this.mnuStorageInstall = new System.Windows.Forms.MenuItem();
			this.mnuStorageDocument = new System.Windows.Forms.MenuItem();
			this.mnuExportResource = new System.Windows.Forms.MenuItem();
			this.mnuStorageDelete = new System.Windows.Forms.MenuItem();
			this.ilMainToolbar = new System.Windows.Forms.ImageList(this.components);
			this.ilScheduler = new System.Windows.Forms.ImageList(this.components);
			this.ilAvailableUpdates = new System.Windows.Forms.ImageList(this.components);
			this.ilStorage = new System.Windows.Forms.ImageList(this.components);
			this.ilButtons = new System.Windows.Forms.ImageList(this.components);
			this.mainToolbar = new Stimulsoft.Controls.StiToolBar();
			this.toolConnectionState = new Stimulsoft.Controls.StiToolButton();
			this.toolConnection = new Stimulsoft.Controls.StiToolButton();
			this.toolVerify = new Stimulsoft.Controls.StiToolButton();
			this.toolDownload = new Stimulsoft.Controls.StiToolButton();
			this.toolDiagnostica = new Stimulsoft.Controls.StiToolButton();
			this.toolActivate = new Stimulsoft.Controls.StiToolButton();
			this.statBar = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.tabControl1 = new DevComponents.DotNetBar.TabControl();
			this.tabControlPanel5 = new DevComponents.DotNetBar.TabControlPanel();
			this.tabItem5 = new DevComponents.DotNetBar.TabItem(this.components);
			this.stiGroupLine7 = new Stimulsoft.Controls.StiGroupLine();
			this.lblDownlodable1 = new System.Windows.Forms.Label();
			this.lblScheduler4 = new System.Windows.Forms.Label();
			this.lblScheduler5 = new System.Windows.Forms.Label();
			this.lblScheduler6 = new System.Windows.Forms.Label();
			this.cmdGoToDownloadable = new Stimulsoft.Controls.StiButton();
			this.cmdVerify = new Stimulsoft.Controls.StiButton();
			this.stiGroupLine8 = new Stimulsoft.Controls.StiGroupLine();
			this.lblScheduler1 = new System.Windows.Forms.Label();
			this.lblScheduler2 = new System.Windows.Forms.Label();
			this.lblScheduler3 = new System.Windows.Forms.Label();
			this.cmdDownload = new Stimulsoft.Controls.StiButton();
			this.cmdGoToScheduler = new Stimulsoft.Controls.StiButton();
			this.stiGroupLine9 = new Stimulsoft.Controls.StiGroupLine();
			this.lblDownloads1 = new System.Windows.Forms.Label();
			this.lblDownloads2 = new System.Windows.Forms.Label();
			this.cmdGoToDownloads = new Stimulsoft.Controls.StiButton();
			this.stiGroupLine6 = new Stimulsoft.Controls.StiGroupLine();
			this.lblRemoteConnectionState = new System.Windows.Forms.Label();
			this.cmdGoToSettings = new Stimulsoft.Controls.StiButton();
			this.tabControlPanel2 = new DevComponents.DotNetBar.TabControlPanel();
			this.tabItem2 = new DevComponents.DotNetBar.TabItem(this.components);
			this.tableAvailableUpdates = new XPTable.Models.Table();
			this.cmAvailableUpdates = new XPTable.Models.ColumnModel();
			this.tmAvailableUpdates = new XPTable.Models.TableModel();
			this.textColumn1 = new XPTable.Models.TextColumn();
			this.textColumn2 = new XPTable.Models.TextColumn();
			this.dateTimeColumn3 = new XPTable.Models.DateTimeColumn();
			this.numberColumn1 = new XPTable.Models.NumberColumn();
			this.textColumn3 = new XPTable.Models.TextColumn();
			this.progressBarColumn1 = new XPTable.Models.ProgressBarColumn();
			this.buttonColumn1 = new XPTable.Models.ButtonColumn();
			this.buttonColumn2 = new XPTable.Models.ButtonColumn();
			this.buttonColumn7 = new XPTable.Models.ButtonColumn();
			this.buttonColumn10 = new XPTable.Models.ButtonColumn();
			this.textColumn4 = new XPTable.Models.TextColumn();
			this.tabControlPanel1 = new DevComponents.DotNetBar.TabControlPanel();
			this.tabItem1 = new DevComponents.DotNetBar.TabItem(this.components);
			this.optNotAlreadyInstalled = new Stimulsoft.Controls.StiRadioButton();
			this.optShowAllDownloads = new Stimulsoft.Controls.StiRadioButton();
			this.tableStorage = new XPTable.Models.Table();
			this.cmStorage = new XPTable.Models.ColumnModel();
			this.tmStorage = new XPTable.Models.TableModel();
			this.textColumn8 = new XPTable.Models.TextColumn();
			this.textColumn10 = new XPTable.Models.TextColumn();
			this.dateTimeColumn4 = new XPTable.Models.DateTimeColumn();
			this.buttonColumn5 = new XPTable.Models.ButtonColumn();
			this.buttonColumn6 = new XPTable.Models.ButtonColumn();
			this.buttonColumn8 = new XPTable.Models.ButtonColumn();
			this.buttonColumn9 = new XPTable.Models.ButtonColumn();
			this.buttonColumn11 = new XPTable.Models.ButtonColumn();
			this.imageColumn1 = new XPTable.Models.ImageColumn();
			this.numberColumn2 = new XPTable.Models.NumberColumn();
			this.checkBoxColumn2 = new XPTable.Models.CheckBoxColumn();
			this.tabControlPanel3 = new DevComponents.DotNetBar.TabControlPanel();
			this.tabItem3 = new DevComponents.DotNetBar.TabItem(this.components);
			this.tableScheduler = new XPTable.Models.Table();
			this.cmScheduler = new XPTable.Models.ColumnModel();
			this.tmScheduler = new XPTable.Models.TableModel();
			this.checkBoxColumn1 = new XPTable.Models.CheckBoxColumn();
			this.textColumn5 = new XPTable.Models.TextColumn();
			this.dateTimeColumn1 = new XPTable.Models.DateTimeColumn();
			this.dateTimeColumn2 = new XPTable.Models.DateTimeColumn();
			this.buttonColumn3 = new XPTable.Models.ButtonColumn();
			this.buttonColumn4 = new XPTable.Models.ButtonColumn();
			this.textColumn6 = new XPTable.Models.TextColumn();
			this.tabControlPanel4 = new DevComponents.DotNetBar.TabControlPanel();
			this.tabItem4 = new DevComponents.DotNetBar.TabItem(this.components);
			this.stiGroupLine1 = new Stimulsoft.Controls.StiGroupLine();
			this.label1 = new System.Windows.Forms.Label();
			this.txtUsername = new Stimulsoft.Controls.StiTextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtPassword = new Stimulsoft.Controls.StiTextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtUrl = new Stimulsoft.Controls.StiTextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.txtDownloadPath = new Stimulsoft.Controls.StiTextBox();
			this.cmdChange = new Stimulsoft.Controls.StiButton();
			this.cmdProxy = new Stimulsoft.Controls.StiButton();
			this.stiGroupLine2 = new Stimulsoft.Controls.StiGroupLine();
			this.label4 = new System.Windows.Forms.Label();
			this.txtServer = new Stimulsoft.Controls.StiTextBox();
			this.cmdChangeServer = new Stimulsoft.Controls.StiButton();
			this.lblServiceState = new System.Windows.Forms.Label();
			this.cmdPlayService = new Stimulsoft.Controls.StiToolButton();
			this.cmdStopService = new Stimulsoft.Controls.StiToolButton();
			this.stiGroupLine3 = new Stimulsoft.Controls.StiGroupLine();
			this.chkRequestPassword = new Stimulsoft.Controls.StiCheckBox();
			this.stiGroupLine4 = new Stimulsoft.Controls.StiGroupLine();
			this.stiTabControl2 = new Stimulsoft.Controls.StiTabControl();
			this.mainToolbar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tabControlPanel5.SuspendLayout();
			this.tabControlPanel2.SuspendLayout();
			this.tabControlPanel1.SuspendLayout();
			this.tabControlPanel3.SuspendLayout();
			this.tabControlPanel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.MenuFile, this.MenuHelp});
			this.MenuFile.Text = "&File";
			this.MenuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuConnection, this.mnuServer, this.menuItem1, this.mnuVerify, this.mnuDownload,
				this.menuItem5, this.mnuBlock, this.menuItem2, this.mnuExit});
			this.mnuConnection.Text = "&Connetti al servizio";
			this.mnuConnection.Click += new System.EventHandler(this.mnuConnection_Click);
			this.mnuServer.Text = "Selezione &server...";
			this.mnuServer.Click += new System.EventHandler(this.mnuServer_Click);
			this.menuItem1.Text = "-";
			this.mnuVerify.Text = "&Verifica aggiornamenti";
			this.mnuVerify.Click += new System.EventHandler(this.mnuVerify_Click);
			this.mnuDownload.Text = "Sc&arica aggiornamenti";
			this.mnuDownload.Click += new System.EventHandler(this.mnuDownload_Click);
			this.menuItem5.Text = "-";
			this.mnuBlock.Text = "S&blocca pannello";
			this.mnuBlock.Click += new System.EventHandler(this.mnuBlock_Click);
			this.menuItem2.Text = "-";
			this.mnuExit.Text = "&Esci";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			this.MenuHelp.Text = "&?";
			this.MenuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.mnuHelp, this.mnuAbout});
			this.mnuHelp.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.mnuHelp.Text = "&Guida";
			this.mnuHelp.Click += new System.EventHandler(this.mnuHelp_Click);
			this.mnuAbout.Text = "&Informazioni su...";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// contextAvailableUpdates
			// 
			this.contextAvailableUpdates.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuAUInfo, this.mnuAUDownload, this.mnuAUAbort, this.mnuAUDocument});
			this.contextAvailableUpdates.Popup += new System.EventHandler(this.contextAvailableUpdates_Popup);
			this.mnuAUInfo.Text = "&Informazioni...";
			this.mnuAUInfo.Click += new System.EventHandler(this.mnuAUInfo_Click);
			this.mnuAUDownload.Text = "&Scarica";
			this.mnuAUDownload.Click += new System.EventHandler(this.mnuAUDownload_Click);
			this.mnuAUAbort.Text = "&Annulla download";
			this.mnuAUAbort.Click += new System.EventHandler(this.mnuAUAbort_Click);
			this.mnuAUDocument.Text = "&Visualizza documento";
			this.mnuAUDocument.Click += new System.EventHandler(this.mnuAUDocument_Click);
			// 
			// contextStorage
			// 
			this.contextStorage.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.mnuStorageInfo, this.mnuStorageInstall, this.mnuStorageDocument, this.mnuExportResource, this.mnuStorageDelete});
			this.contextStorage.Popup += new System.EventHandler(this.contextStorage_Popup);
			this.mnuStorageInfo.Text = "&Informazioni...";
			this.mnuStorageInfo.Click += new System.EventHandler(this.mnuStorageInfo_Click);
			this.mnuStorageInstall.Text = "I&nstalla";
			this.mnuStorageInstall.Click += new System.EventHandler(this.mnuStorageInstall_Click);
			this.mnuStorageDocument.Text = "&Visualizza documento";
			this.mnuStorageDocument.Click += new System.EventHandler(this.mnuStorageDocument_Click);
			this.mnuExportResource.Text = "&Esporta...";
			this.mnuExportResource.Click += new System.EventHandler(this.mnuExportResource_Click);
			this.mnuStorageDelete.Text = "E&limina";
			this.mnuStorageDelete.Click += new System.EventHandler(this.mnuStorageDelete_Click);
			// 
			// image lists: blank placeholders (the original art is not available), as many as
			// the code indexes
			// 
			AddBlankImages(this.ilMainToolbar, 8);
			AddBlankImages(this.ilScheduler, 2);
			AddBlankImages(this.ilAvailableUpdates, 5);
			AddBlankImages(this.ilStorage, 6);
			AddBlankImages(this.ilButtons, 2);
			// 
			// mainToolbar
			// 
			this.mainToolbar.Controls.Add(this.toolConnectionState);
			this.mainToolbar.Controls.Add(this.toolConnection);
			this.mainToolbar.Controls.Add(this.toolVerify);
			this.mainToolbar.Controls.Add(this.toolDownload);
			this.mainToolbar.Controls.Add(this.toolDiagnostica);
			this.mainToolbar.Controls.Add(this.toolActivate);
			this.mainToolbar.Dock = System.Windows.Forms.DockStyle.Top;
			this.mainToolbar.Name = "mainToolbar";
			this.mainToolbar.Size = new System.Drawing.Size(760, 38);
			this.mainToolbar.TabIndex = 0;
			SetToolButton(this.toolConnectionState, "toolConnectionState", 4, 2, "&Connetti");
			this.toolConnectionState.Click += new System.EventHandler(this.toolConnectionState_Click);
			SetToolButton(this.toolConnection, "toolConnection", 114, 1, "&Server...");
			this.toolConnection.Click += new System.EventHandler(this.toolConnection_Click);
			SetToolButton(this.toolVerify, "toolVerify", 224, 4, "&Verifica");
			this.toolVerify.Click += new System.EventHandler(this.toolVerify_Click);
			SetToolButton(this.toolDownload, "toolDownload", 334, 6, "Sc&arica");
			this.toolDownload.Click += new System.EventHandler(this.toolDownload_Click);
			SetToolButton(this.toolDiagnostica, "toolDiagnostica", 444, 7, "&Diagnostica");
			this.toolDiagnostica.Click += new System.EventHandler(this.toolDiagnostica_Click);
			SetToolButton(this.toolActivate, "toolActivate", 554, 0, "S&blocca");
			this.toolActivate.Click += new System.EventHandler(this.toolActivate_Click);
			// 
			// statBar
			// 
			this.statBar.Name = "statBar";
			this.statBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {this.statusBarPanel1, this.statusBarPanel2, this.statusBarPanel3});
			this.statBar.ShowPanels = true;
			this.statBar.Size = new System.Drawing.Size(760, 22);
			this.statBar.TabIndex = 2;
			this.statBar.PanelClick += new System.Windows.Forms.StatusBarPanelClickEventHandler(this.statBar_PanelClick);
			this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanel2.Width = 100;
			this.statusBarPanel3.Width = 200;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabControlPanel5);
			this.tabControl1.Controls.Add(this.tabControlPanel2);
			this.tabControl1.Controls.Add(this.tabControlPanel1);
			this.tabControl1.Controls.Add(this.tabControlPanel3);
			this.tabControl1.Controls.Add(this.tabControlPanel4);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.TabIndex = 1;
			this.tabControl1.Tabs.Add(this.tabItem5);
			this.tabControl1.Tabs.Add(this.tabItem2);
			this.tabControl1.Tabs.Add(this.tabItem1);
			this.tabControl1.Tabs.Add(this.tabItem3);
			this.tabControl1.Tabs.Add(this.tabItem4);
			this.tabItem5.AttachedControl = this.tabControlPanel5;
			this.tabItem5.Name = "tabItem5";
			this.tabItem5.Text = "Riepilogo";
			this.tabItem2.AttachedControl = this.tabControlPanel2;
			this.tabItem2.Name = "tabItem2";
			this.tabItem2.Text = "Aggiornamenti disponibili";
			this.tabItem1.AttachedControl = this.tabControlPanel1;
			this.tabItem1.Name = "tabItem1";
			this.tabItem1.Text = "Aggiornamenti scaricati";
			this.tabItem3.AttachedControl = this.tabControlPanel3;
			this.tabItem3.Name = "tabItem3";
			this.tabItem3.Text = "Operazioni pianificate";
			this.tabItem4.AttachedControl = this.tabControlPanel4;
			this.tabItem4.Name = "tabItem4";
			this.tabItem4.Text = "Impostazioni";
			// 
			// tabControlPanel5 (riepilogo)
			// 
			this.tabControlPanel5.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.stiGroupLine7, this.lblDownlodable1, this.lblScheduler4, this.lblScheduler5, this.lblScheduler6, this.cmdGoToDownloadable, this.cmdVerify,
				this.stiGroupLine8, this.lblScheduler1, this.lblScheduler2, this.lblScheduler3, this.cmdDownload, this.cmdGoToScheduler,
				this.stiGroupLine9, this.lblDownloads1, this.lblDownloads2, this.cmdGoToDownloads,
				this.stiGroupLine6, this.lblRemoteConnectionState, this.cmdGoToSettings});
			this.tabControlPanel5.Name = "tabControlPanel5";
			this.tabControlPanel5.TabItem = this.tabItem5;
			SetGroupLine(this.stiGroupLine7, "stiGroupLine7", 12, "Verifica aggiornamenti");
			SetLabel(this.lblDownlodable1, "lblDownlodable1", 36, "{0} aggiornamenti disponibili sul server.");
			this.lblDownlodable1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			SetLabel(this.lblScheduler4, "lblScheduler4", 56, null);
			SetLabel(this.lblScheduler5, "lblScheduler5", 74, "Ultima verifica effettuata il {0}.");
			SetLabel(this.lblScheduler6, "lblScheduler6", 92, "Prossima verifica prevista il {0}.");
			SetButton(this.cmdVerify, "cmdVerify", 36, "&Verifica ora");
			this.cmdVerify.Click += new System.EventHandler(this.cmdVerify_Click);
			SetButton(this.cmdGoToDownloadable, "cmdGoToDownloadable", 66, "Disponibili...");
			this.cmdGoToDownloadable.Click += new System.EventHandler(this.cmdGoToDownloadable_Click);
			SetGroupLine(this.stiGroupLine8, "stiGroupLine8", 122, "Download automatici");
			SetLabel(this.lblScheduler1, "lblScheduler1", 146, null);
			SetLabel(this.lblScheduler2, "lblScheduler2", 164, "Ultimo download effettuato il {0}.");
			SetLabel(this.lblScheduler3, "lblScheduler3", 182, "Prossimo download previsto il {0}.");
			SetButton(this.cmdDownload, "cmdDownload", 146, "&Scarica tutti");
			this.cmdDownload.Click += new System.EventHandler(this.cmdDownload_Click);
			SetButton(this.cmdGoToScheduler, "cmdGoToScheduler", 176, "Pianificazione...");
			this.cmdGoToScheduler.Click += new System.EventHandler(this.cmdGoToScheduler_Click);
			SetGroupLine(this.stiGroupLine9, "stiGroupLine9", 214, "Aggiornamenti scaricati");
			SetLabel(this.lblDownloads1, "lblDownloads1", 238, "{0} aggiornamenti scaricati non risultano installati.");
			this.lblDownloads1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			SetLabel(this.lblDownloads2, "lblDownloads2", 256, "{0} aggiornamenti scaricati.");
			SetButton(this.cmdGoToDownloads, "cmdGoToDownloads", 238, "Scaricati...");
			this.cmdGoToDownloads.Click += new System.EventHandler(this.cmdGoToDownloads_Click);
			SetGroupLine(this.stiGroupLine6, "stiGroupLine6", 294, "Servizio");
			SetLabel(this.lblRemoteConnectionState, "lblRemoteConnectionState", 318, null);
			SetButton(this.cmdGoToSettings, "cmdGoToSettings", 318, "Impostazioni...");
			this.cmdGoToSettings.Click += new System.EventHandler(this.cmdGoToSettings_Click);
			// 
			// tabControlPanel2 (aggiornamenti disponibili)
			// 
			this.tabControlPanel2.Controls.Add(this.tableAvailableUpdates);
			this.tabControlPanel2.Name = "tabControlPanel2";
			this.tabControlPanel2.TabItem = this.tabItem2;
			this.cmAvailableUpdates.Columns.AddRange(new XPTable.Models.Column[] {
				SetColumn(this.textColumn1, "Descrizione", 180, null),
				SetColumn(this.textColumn2, "Prodotto", 130, null),
				SetColumn(this.dateTimeColumn3, "Data", 70, null),
				SetColumn(this.numberColumn1, "KB", 50, null),
				SetColumn(this.textColumn3, "Stato", 100, null),
				SetColumn(this.progressBarColumn1, "Avanzamento", 85, null),
				SetColumn(this.buttonColumn1, "Info", 45, "Informazioni sull'aggiornamento"),
				SetColumn(this.buttonColumn2, "Scarica", 50, "Scarica l'aggiornamento"),
				SetColumn(this.buttonColumn7, "Doc.", 45, "Visualizza il documento associato"),
				SetColumn(this.buttonColumn10, "Annulla", 50, "Annulla il download"),
				SetColumn(this.textColumn4, "Errore", 200, null)});
			this.dateTimeColumn3.Format = "dd/MM/yyyy";
			this.numberColumn1.Format = "N0";
			this.tableAvailableUpdates.ColumnModel = this.cmAvailableUpdates;
			this.tableAvailableUpdates.TableModel = this.tmAvailableUpdates;
			this.tableAvailableUpdates.ContextMenu = this.contextAvailableUpdates;
			this.tableAvailableUpdates.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableAvailableUpdates.Name = "tableAvailableUpdates";
			this.tableAvailableUpdates.TabIndex = 0;
			this.tableAvailableUpdates.CellButtonClicked += new XPTable.Events.CellButtonEventHandler(this.tableAvailableUpdates_CellButtonClicked);
			this.tableAvailableUpdates.EditingStopped += new XPTable.Events.CellEditEventHandler(this.tableAvailableUpdates_EditingStopped);
			this.tableAvailableUpdates.Click += new System.EventHandler(this.tableAvailableUpdates_Click);
			// 
			// tabControlPanel1 (aggiornamenti scaricati)
			// 
			this.tabControlPanel1.Controls.Add(this.tableStorage);
			this.tabControlPanel1.Controls.Add(this.optShowAllDownloads);
			this.tabControlPanel1.Controls.Add(this.optNotAlreadyInstalled);
			this.tabControlPanel1.Name = "tabControlPanel1";
			this.tabControlPanel1.TabItem = this.tabItem1;
			this.optNotAlreadyInstalled.Checked = true;
			this.optNotAlreadyInstalled.Dock = System.Windows.Forms.DockStyle.Top;
			this.optNotAlreadyInstalled.Name = "optNotAlreadyInstalled";
			this.optNotAlreadyInstalled.Size = new System.Drawing.Size(752, 22);
			this.optNotAlreadyInstalled.TabIndex = 0;
			this.optNotAlreadyInstalled.Text = "Visualizza solo gli aggiornamenti non ancora installati";
			this.optNotAlreadyInstalled.CheckedChanged += new System.EventHandler(this.optNotAlreadyInstalled_CheckedChanged);
			this.optShowAllDownloads.Dock = System.Windows.Forms.DockStyle.Top;
			this.optShowAllDownloads.Name = "optShowAllDownloads";
			this.optShowAllDownloads.Size = new System.Drawing.Size(752, 22);
			this.optShowAllDownloads.TabIndex = 1;
			this.optShowAllDownloads.Text = "Visualizza tutti gli aggiornamenti scaricati";
			this.optShowAllDownloads.CheckedChanged += new System.EventHandler(this.optShowAllDownloads_CheckedChanged);
			this.cmStorage.Columns.AddRange(new XPTable.Models.Column[] {
				SetColumn(this.textColumn8, "Descrizione", 180, null),
				SetColumn(this.textColumn10, "Prodotto", 130, null),
				SetColumn(this.dateTimeColumn4, "Data", 70, null),
				SetColumn(this.buttonColumn5, "Installa", 60, "Installa l'aggiornamento"),
				SetColumn(this.buttonColumn6, "Info", 45, "Informazioni sull'aggiornamento"),
				SetColumn(this.buttonColumn8, "Doc.", 45, "Visualizza il documento associato"),
				SetColumn(this.buttonColumn9, "Esporta", 50, "Esporta l'aggiornamento in un file"),
				SetColumn(this.buttonColumn11, "Elimina", 50, "Elimina l'aggiornamento scaricato"),
				SetColumn(this.imageColumn1, "Installato", 75, "Aggiornamento installato"),
				SetColumn(this.numberColumn2, "KB", 50, null),
				SetColumn(this.checkBoxColumn2, "Installabile", 70, "Aggiornamento da installare")});
			this.dateTimeColumn4.Format = "dd/MM/yyyy";
			this.numberColumn2.Format = "N0";
			this.tableStorage.ColumnModel = this.cmStorage;
			this.tableStorage.TableModel = this.tmStorage;
			this.tableStorage.ContextMenu = this.contextStorage;
			this.tableStorage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableStorage.Name = "tableStorage";
			this.tableStorage.TabIndex = 2;
			this.tableStorage.CellButtonClicked += new XPTable.Events.CellButtonEventHandler(this.tableStorage_CellButtonClicked);
			this.tableStorage.CellCheckChanged += new XPTable.Events.CellCheckBoxEventHandler(this.tableStorage_CellCheckChanged);
			// 
			// tabControlPanel3 (operazioni pianificate)
			// 
			this.tabControlPanel3.Controls.Add(this.tableScheduler);
			this.tabControlPanel3.Name = "tabControlPanel3";
			this.tabControlPanel3.TabItem = this.tabItem3;
			this.cmScheduler.Columns.AddRange(new XPTable.Models.Column[] {
				SetColumn(this.checkBoxColumn1, "Attiva", 45, "Attiva o disattiva l'operazione"),
				SetColumn(this.textColumn5, "Operazione", 220, null),
				SetColumn(this.dateTimeColumn1, "Prossima esecuzione", 130, null),
				SetColumn(this.dateTimeColumn2, "Ultima esecuzione", 130, null),
				SetColumn(this.buttonColumn3, "Modifica", 60, "Modifica la pianificazione"),
				SetColumn(this.buttonColumn4, "Esegui", 60, "Esegui ora l'operazione"),
				SetColumn(this.textColumn6, "Note", 200, null)});
			this.dateTimeColumn1.Format = "dd/MM/yyyy HH:mm";
			this.dateTimeColumn2.Format = "dd/MM/yyyy HH:mm";
			this.tableScheduler.ColumnModel = this.cmScheduler;
			this.tableScheduler.TableModel = this.tmScheduler;
			this.tableScheduler.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableScheduler.Name = "tableScheduler";
			this.tableScheduler.TabIndex = 0;
			this.tableScheduler.CellButtonClicked += new XPTable.Events.CellButtonEventHandler(this.tableScheduler_CellButtonClicked);
			this.tableScheduler.CellCheckChanged += new XPTable.Events.CellCheckBoxEventHandler(this.tableScheduler_CellCheckChanged);
			this.tableScheduler.DoubleClick += new System.EventHandler(this.tableScheduler_DoubleClick);
			// 
			// tabControlPanel4 (impostazioni)
			// 
			this.tabControlPanel4.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.stiTabControl2, this.stiGroupLine1, this.label1, this.txtUsername, this.label2, this.txtPassword, this.label3, this.txtUrl,
				this.label7, this.txtDownloadPath, this.cmdChange, this.cmdProxy, this.stiGroupLine2, this.label4, this.txtServer,
				this.cmdChangeServer, this.lblServiceState, this.cmdPlayService, this.cmdStopService, this.stiGroupLine3,
				this.chkRequestPassword, this.stiGroupLine4});
			this.tabControlPanel4.Name = "tabControlPanel4";
			this.tabControlPanel4.TabItem = this.tabItem4;
			SetGroupLine(this.stiGroupLine1, "stiGroupLine1", 8, "Account");
			SetField(this.label1, "Utente", this.txtUsername, "txtUsername", 32, 200);
			SetField(this.label2, "Password", this.txtPassword, "txtPassword", 58, 200);
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			SetField(this.label3, "Servizio aggiornamenti", this.txtUrl, "txtUrl", 84, 400);
			this.txtUrl.ReadOnly = true;
			SetField(this.label7, "Cartella aggiornamenti", this.txtDownloadPath, "txtDownloadPath", 110, 400);
			this.txtDownloadPath.ReadOnly = true;
			SetButton(this.cmdChange, "cmdChange", 30, "&Modifica account...");
			this.cmdChange.Click += new System.EventHandler(this.cmdChange_Click);
			SetButton(this.cmdProxy, "cmdProxy", 60, "&Proxy...");
			this.cmdProxy.Click += new System.EventHandler(this.cmdProxy_Click);
			SetGroupLine(this.stiGroupLine2, "stiGroupLine2", 142, "Server");
			SetField(this.label4, "Server", this.txtServer, "txtServer", 166, 200);
			this.txtServer.ReadOnly = true;
			SetButton(this.cmdChangeServer, "cmdChangeServer", 164, "&Cambia server...");
			this.cmdChangeServer.Click += new System.EventHandler(this.cmdChangeServer_Click);
			this.lblServiceState.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblServiceState.Location = new System.Drawing.Point(170, 196);
			this.lblServiceState.Name = "lblServiceState";
			this.lblServiceState.Size = new System.Drawing.Size(200, 17);
			this.lblServiceState.Text = "Stato del servizio";
			this.cmdPlayService.Draw3DButton = true;
			this.cmdPlayService.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.cmdPlayService.ImageIndex = 0;
			this.cmdPlayService.ImageList = this.ilButtons;
			this.cmdPlayService.Location = new System.Drawing.Point(380, 190);
			this.cmdPlayService.Name = "cmdPlayService";
			this.cmdPlayService.Size = new System.Drawing.Size(70, 26);
			this.cmdPlayService.Text = "Avvia";
			this.cmdPlayService.Click += new System.EventHandler(this.cmdPlayService_Click);
			this.cmdStopService.Draw3DButton = true;
			this.cmdStopService.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.cmdStopService.ImageIndex = 1;
			this.cmdStopService.ImageList = this.ilButtons;
			this.cmdStopService.Location = new System.Drawing.Point(456, 190);
			this.cmdStopService.Name = "cmdStopService";
			this.cmdStopService.Size = new System.Drawing.Size(70, 26);
			this.cmdStopService.Text = "Arresta";
			this.cmdStopService.Click += new System.EventHandler(this.cmdStopService_Click);
			SetGroupLine(this.stiGroupLine3, "stiGroupLine3", 226, "Pannello di controllo");
			this.chkRequestPassword.Location = new System.Drawing.Point(28, 248);
			this.chkRequestPassword.Name = "chkRequestPassword";
			this.chkRequestPassword.Size = new System.Drawing.Size(500, 20);
			this.chkRequestPassword.Text = "Richiedi la password dell'account per sbloccare il pannello";
			this.chkRequestPassword.CheckedChanged += new System.EventHandler(this.chkRequestPassword_CheckedChanged);
			SetGroupLine(this.stiGroupLine4, "stiGroupLine4", 278, "Prodotti");
			this.stiTabControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.stiTabControl2.Name = "stiTabControl2";
			this.stiTabControl2.Size = new System.Drawing.Size(726, 190);
			this.stiTabControl2.TabIndex = 20;
			// 
			// LiveUpdateForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(760, 580);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.mainToolbar);
			this.Controls.Add(this.statBar);
			this.KeyPreview = true;
			this.Menu = this.mainMenu;
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "LiveUpdateForm";
			this.Text = "Pannello di controllo";
			this.Load += new System.EventHandler(this.LiveUpdateForm_Load);
			this.Activated += new System.EventHandler(this.LiveUpdateForm_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.LiveUpdateForm_Closing);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LiveUpdateForm_KeyUp);
			this.mainToolbar.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			this.tabControlPanel5.ResumeLayout(false);
			this.tabControlPanel2.ResumeLayout(false);
			this.tabControlPanel1.ResumeLayout(false);
			this.tabControlPanel3.ResumeLayout(false);
			this.tabControlPanel4.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Impostazioni ripetute del designer
		/// <summary>Fills an image list with blank images of its size (placeholders for the missing art).</summary>
		private static void AddBlankImages(ImageList list, int count)
		{
			for (int i = 0; i < count; i++)
				list.Images.Add(new Bitmap(list.ImageSize.Width, list.ImageSize.Height));
		}

		private void SetToolButton(Stimulsoft.Controls.StiToolButton button, string name, int x, int imageIndex, string text)
		{
			button.Draw3DButton = false;
			button.ImageAlign = ContentAlignment.MiddleLeft;
			button.ImageList = this.ilMainToolbar;
			button.ImageIndex = imageIndex;
			button.Location = new Point(x, 3);
			button.Name = name;
			button.Size = new Size(106, 32);
			button.Text = text;
			button.TextAlign = ContentAlignment.MiddleRight;
		}

		/// <summary>Section heading of a tab page.</summary>
		private static void SetGroupLine(Stimulsoft.Controls.StiGroupLine line, string name, int y, string text)
		{
			line.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
			line.ForeColor = Color.FromArgb(64, 80, 104);
			line.Location = new Point(12, y);
			line.Name = name;
			line.Size = new Size(726, 18);
			line.Text = text;
		}

		/// <summary>A summary label; tag is the format string the code fills in ({0}).</summary>
		private static void SetLabel(Label label, string name, int y, string tag)
		{
			label.Location = new Point(40, y);
			label.Name = name;
			label.Size = new Size(540, 17);
			label.Tag = tag;
		}

		/// <summary>A button on the right side of a tab page.</summary>
		private static void SetButton(Stimulsoft.Controls.StiButton button, string name, int y, string text)
		{
			button.Location = new Point(600, y);
			button.Name = name;
			button.Size = new Size(130, 26);
			button.Text = text;
		}

		/// <summary>A caption with its text box on the same row.</summary>
		private static void SetField(Label label, string text, Stimulsoft.Controls.StiTextBox box, string name, int y, int width)
		{
			label.Location = new Point(28, y + 3);
			label.Size = new Size(140, 17);
			label.Text = text;
			box.Location = new Point(170, y);
			box.Name = name;
			box.Size = new Size(width, 21);
		}

		private static Column SetColumn(Column column, string text, int width, string toolTipText)
		{
			column.Text = text;
			column.Width = width;
			column.ToolTipText = toolTipText;
			return column;
		}
		#endregion
	}
}
