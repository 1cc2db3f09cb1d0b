/*
 * Builds the main control-panel window of the live update client on top of LiveUpdateFormBase. The
 * public constructor chains to the private one, which runs InitializeComponent and creates the
 * service controller. It then styles the three XPTable tables, subscribes thirteen handlers to the
 * LiveUpdateClient of the given application, and adds a tab page for every product provider that
 * supplies a panel. Only after that wiring does it fill the views through the refresh calls and
 * set the caption. Dispose removes the same thirteen client subscriptions when the form is
 * disposed with disposing set to true.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using XPTable.Models;
using XPTable.Renderers;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.UI;
using SolnoRa.LiveUpdate.Runtime;
using Stimulsoft.Controls;
using DevComponents.DotNetBar;

namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Main form of live update user interface.
	/// </summary>
	public partial class LiveUpdateForm : LiveUpdateFormBase
	{
		#region Const
		/// <summary>
		/// Assigned to the window title as the constructor's final step, so it replaces any caption
		/// set during InitializeComponent.
		/// </summary>
		private const string MAIN_CAPTION = "Northwind Live Update - Pannello di controllo";
		#endregion

		#region Private variables
		/// <summary>
		/// Container for designer-created components; Dispose disposes it only when it is not null.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private ColumnModel cmAvailableUpdates;
		private TableModel tmAvailableUpdates;
		private ColumnModel cmStorage;
		private TableModel tmStorage;
		private CheckBoxColumn checkBoxColumn1;
		private ProgressBarColumn progressBarColumn1;
		private TextColumn textColumn3;
		private TableModel tmScheduler;
		private ColumnModel cmScheduler;
		private TextColumn textColumn5;
		private DateTimeColumn dateTimeColumn1;
		private DateTimeColumn dateTimeColumn2;
		private TextColumn textColumn6;
		private TextColumn textColumn8;
		private ButtonColumn buttonColumn3;
		private ButtonColumn buttonColumn4;
		private TextColumn textColumn1;
		private TextColumn textColumn2;
		private ButtonColumn buttonColumn1;
		private ButtonColumn buttonColumn2;
		private CheckBoxColumn checkBoxColumn2;
		private StiGroupBox stiGroupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private StiTextBox txtUsername;
		private StiTextBox txtPassword;
		private StiTextBox txtUrl;
		private StiToolBar mainToolbar;
		private StiToolButton toolActivate;
		private StiToolButton toolConnection;
		private StiToolButton stiToolButton3;
		private StiButton cmdChange;
		private System.Windows.Forms.ImageList ilMainToolbar;
		private XPTable.Models.ButtonColumn buttonColumn5;
		private XPTable.Models.TextColumn textColumn10;
		private StiToolButton toolConnectionState;
		private StiToolButton stiToolButton1;
		private System.Windows.Forms.ImageList ilScheduler;
		private System.Windows.Forms.ImageList ilAvailableUpdates;
		private System.Windows.Forms.ImageList ilStorage;
		private System.Windows.Forms.StatusBar statBar;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem MenuFile;
		private System.Windows.Forms.MenuItem mnuConnection;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mnuBlock;
		private System.Windows.Forms.MenuItem mnuServer;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem MenuHelp;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuAbout;
		private StiMenuProvider stiMenuProvider1;
        private StiTabControl stiTabControl2;
		private StiGroupLine stiGroupLine1;
		private StiGroupLine stiGroupLine2;
		private StiToolButton toolVerify;
		private System.Windows.Forms.MenuItem mnuVerify;
		/// <summary>
		/// Read in the private constructor to set the pushed state of the activation tool button.
		/// </summary>
		private bool _active;
		private bool _localhost;
		private FormWait _formWait;
		private XPTable.Models.ButtonColumn buttonColumn6;
		private StiGroupLine stiGroupLine3;
        private System.ServiceProcess.ServiceController serviceController1;
		private StiToolButton cmdPlayService;
		private System.Windows.Forms.ImageList ilButtons;
		private StiToolButton cmdStopService;
		private System.Windows.Forms.Label label4;
        private StiTextBox txtServer;
		private System.Windows.Forms.Label lblServiceState;
		private XPTable.Models.ButtonColumn buttonColumn7;
		private System.Windows.Forms.ToolTip toolTip1;
		private XPTable.Models.ButtonColumn buttonColumn8;
		private XPTable.Models.ButtonColumn buttonColumn9;
		private System.Windows.Forms.ContextMenu contextAvailableUpdates;
		private System.Windows.Forms.MenuItem mnuAUInfo;
		private System.Windows.Forms.MenuItem mnuAUDownload;
		private System.Windows.Forms.MenuItem mnuAUDocument;
		private XPTable.Models.DateTimeColumn dateTimeColumn3;
		private XPTable.Models.DateTimeColumn dateTimeColumn4;
		private System.Windows.Forms.ContextMenu contextStorage;
		private System.Windows.Forms.MenuItem mnuStorageInfo;
		private System.Windows.Forms.MenuItem mnuStorageDelete;
		private System.Windows.Forms.MenuItem mnuStorageInstall;
		private System.Windows.Forms.MenuItem mnuStorageDocument;
		private XPTable.Models.TextColumn textColumn4;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private StiToolButton toolDownload;
		private System.Windows.Forms.MenuItem mnuDownload;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		private System.Windows.Forms.ImageList ilStatus;
		private XPTable.Models.NumberColumn numberColumn1;
		private XPTable.Models.NumberColumn numberColumn2;
		private StiButton cmdChangeServer;
		private BallonForm _ballon;
		private StiButton cmdProxy;
    private XPTable.Models.ButtonColumn buttonColumn10;
		private System.Windows.Forms.MenuItem mnuAUAbort;
		private XPTable.Models.ButtonColumn buttonColumn11;
		private System.Windows.Forms.MenuItem mnuExportResource;
		private StiToolButton toolDiagnostica;
		private XPTable.Models.ImageColumn imageColumn1;
		private StiGroupLine stiGroupLine4;
		private StiCheckBox chkRequestPassword;
		private System.Windows.Forms.PictureBox pictureBox1;
		private DevComponents.DotNetBar.TabControl tabControl1;
		private TabControlPanel tabControlPanel1;
		private TabControlPanel tabControlPanel2;
		private TabControlPanel tabControlPanel3;
		private TabItem tabItem1;
		private TabItem tabItem2;
		private TabItem tabItem3;
		private Table tableAvailableUpdates;
		private Table tableStorage;
		private StiGroupLine stiGroupLine5;
		private System.Windows.Forms.Label label5;
private System.Windows.Forms.Label label6;
		private TabItem tabItem4;
		private TabControlPanel tabControlPanel4;
		private System.Windows.Forms.TextBox textBox1;
		private Table tableScheduler;
		private StiRadioButton optNotAlreadyInstalled;
		private StiRadioButton optShowAllDownloads;
		private TabItem tabItem5;
		private TabControlPanel tabControlPanel5;
		private StiGroupLine stiGroupLine7;
		private StiGroupLine stiGroupLine8;
		private StiGroupLine stiGroupLine9;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.PictureBox pictureBox7;
		private System.Windows.Forms.PictureBox pictureBox8;
		private System.Windows.Forms.Label lblScheduler1;
		private StiButton cmdGoToScheduler;
		private StiButton cmdGoToSettings;
		private System.Windows.Forms.Label lblScheduler2;
		private StiButton cmdGoToDownloads;
		private StiButton cmdGoToDownloadable;
		private System.Windows.Forms.Label lblScheduler3;
		private System.Windows.Forms.Label lblDownloads1;
		private System.Windows.Forms.Label lblDownloads2;
		private System.Windows.Forms.Label lblDownlodable1;
		private System.Windows.Forms.Label lblDownlodable2;
		private StiButton cmdVerify;
		private System.Windows.Forms.Label lblRemoteConnectionState;
		private System.Windows.Forms.PictureBox pictureBox9;
		private StiTextBox txtDownloadPath;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.Label lblScheduler4;
		private System.Windows.Forms.Label lblScheduler5;
		private System.Windows.Forms.Label lblScheduler6;
		private StiButton cmdDownload;
		private System.Windows.Forms.Label lblScheduler7;
		private System.Windows.Forms.Label lblScheduler8;
		private System.Windows.Forms.Label lblScheduler9;
		private System.Windows.Forms.Label lblScheduler10;
		private System.Windows.Forms.PictureBox imageRememberVerify;
		private System.Windows.Forms.PictureBox pictureBox6;
		private StiGroupLine stiGroupLine6;

		/// <summary>
		/// Holds every ProductOptionPanel that was given a tab page, in the order the client lists
		/// its product providers. Only the public constructor creates this list, so it stays null
		/// on an instance built by the private constructor alone.
		/// </summary>
		private ArrayList _panels;
		/// <summary>
		/// Set by the public constructor before any client event is subscribed; Dispose checks it
		/// for null before detaching, which covers an instance built only by the private
		/// constructor.
		/// </summary>
		private LiveUpdateApplication _application;
		private bool _blockEvents;
		/// <summary>
		/// Created once per form in the private constructor, with the running type chosen from the
		/// product version.
		/// </summary>
		private LiveUpdateServiceController myServiceController;
		/// <summary>
		/// Starts as true for every new form instance.
		/// </summary>
		private bool _first = true;
		#endregion

		#region Constructors
        /// <summary>
        /// Initializes a new instance of the LiveUpdateForm class.
        /// </summary>
		private LiveUpdateForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();


			// No code before this line in the constructor assigns _active, so the button's pushed
			// state is the negation of whatever value the field holds after InitializeComponent.
			toolActivate.Pushed = !_active;

			// The service is the default running type; only the Base product version switches the
			// service controller to the standalone server.
			LiveUpdateServerRunningType runningType = LiveUpdateServerRunningType.RunAsService;
			if (LiveUpdateEnvironment.Istance.ProductVersion == LiveUpdateEnvironment.LUVersion.Base)
				runningType = LiveUpdateServerRunningType.RunAsStandAlone;

			// Built in the private constructor so that the public constructor, which reaches this
			// code through this(), already has a controller before its own refresh calls run.
			myServiceController = new LiveUpdateServiceController(runningType);
		}

        /// <summary>
        /// Initializes a new instance of the LiveUpdateForm class.
        /// </summary>
		/// <param name="application">LiveUpdate application instance</param>
		public LiveUpdateForm(LiveUpdateApplication application) : this()
		{
			// Created before the provider loop below, which adds to it; moving this line after the
			// loop would make the first Add fail on a null list.
			_panels = new ArrayList();

			// The three tables share one look: a gradient header, the same selection colours, and
			// the same colours whether or not they have focus.
			tableAvailableUpdates.HeaderRenderer = new GradientHeaderRenderer();
			tableStorage.HeaderRenderer = new GradientHeaderRenderer();
			tableScheduler.HeaderRenderer = new GradientHeaderRenderer();

			tableAvailableUpdates.SelectionBackColor = Color.FromArgb(129, 143, 161);
			tableStorage.SelectionBackColor = Color.FromArgb(129, 143, 161);
			tableScheduler.SelectionBackColor = Color.FromArgb(129, 143, 161);

			tableAvailableUpdates.SelectionForeColor = Color.FromArgb(255, 255, 255);
			tableStorage.SelectionForeColor = Color.FromArgb(255, 255, 255);
			tableScheduler.SelectionForeColor = Color.FromArgb(255, 255, 255);

			// Copying the focused selection colours into the unfocused ones keeps a selected row
			// looking the same after the table loses focus. These copies must come after the
			// assignments above, or they would copy the previous colours instead of the new ones.
			tableAvailableUpdates.UnfocusedSelectionBackColor = tableAvailableUpdates.SelectionBackColor;
			tableStorage.UnfocusedSelectionBackColor = tableStorage.SelectionBackColor;
			tableScheduler.UnfocusedSelectionBackColor = tableScheduler.SelectionBackColor;

			tableAvailableUpdates.UnfocusedSelectionForeColor = tableAvailableUpdates.SelectionForeColor;
			tableStorage.UnfocusedSelectionForeColor = tableStorage.SelectionForeColor;
			tableScheduler.UnfocusedSelectionForeColor = tableScheduler.SelectionForeColor;


			// Stored before the subscriptions so that every handler and refresh method can reach
			// the client through this field.
			_application = application;

			// These handlers stay attached until Dispose detaches them, so a closed form is never
			// called by the shared client.
			_application.LiveUpdateClient.Update								+= new LiveUpdateClientEventHandler(LiveUpdateClient_Update);
			_application.LiveUpdateClient.Error									+= new LiveUpdateClientErrorEventHandler(LiveUpdateClient_Error); 
			_application.LiveUpdateClient.ResourceUpdate						+= new LiveUpdateClientResourceEventHandler(LiveUpdateClient_ResourceUpdate);
			_application.LiveUpdateClient.Connected								+= new LiveUpdateClientEventHandler(LiveUpdateClient_Connected);
			_application.LiveUpdateClient.Disconnected							+= new LiveUpdateClientEventHandler(LiveUpdateClient_Disconnected);
			_application.LiveUpdateClient.TaskComplete							+= new LiveUpdateClientTaskEventHandler(LiveUpdateClient_TaskComplete);
			_application.LiveUpdateClient.TaskError								+= new LiveUpdateClientTaskEventHandler(LiveUpdateClient_TaskError);
			_application.LiveUpdateClient.NewResources                          += new LiveUpdateClientResourcesEventHandler(LiveUpdateClient_NewResources);
			_application.LiveUpdateClient.ServerUpdate                          += new LiveUpdateClientResourceEventHandler(LiveUpdateClient_ServerUpdate);
			_application.LiveUpdateClient.DownloadComplete                      += new LiveUpdateClientResourceEventHandler(LiveUpdateClient_DownloadComplete);
			_application.LiveUpdateClient.DownloadError							+= new LiveUpdateClientResourceEventHandler(LiveUpdateClient_DownloadError);
			_application.LiveUpdateClient.DiagnosticReport						+= new LiveUpdateClientDiagnosticEventHandler(LiveUpdateClient_DiagnosticReport);
			_application.LiveUpdateClient.InstalledResourcesUpdate				+= new LiveUpdateClientEventHandler(LiveUpdateClient_InstalledResourcesUpdate);

			// Declared once outside the loop and reassigned for each provider.
			ProductOptionPanel panel;
			StiTabPage myTabPage;

			// Each provider that returns a panel gets its own tab page titled with the provider's
			// description. Providers whose ProductPanel is null are skipped, so the number of tab
			// pages can be smaller than the number of providers.
			foreach ( ProductProviderBase provider in _application.LiveUpdateClient.ProductProviders )
			{
				panel = provider.ProductPanel;
				
				if (panel!=null)
				{
					myTabPage = new StiTabPage(provider.Description);
					// Error, Message and Accepted events from the panel are routed to this form's
					// handlers, so the form reacts to what happens inside each product panel.
					panel.Error += new PanelErrorEventHandler(PanelError_Handler);
					panel.Message += new PanelMessageEventHandler(PanelMessage_Handler);
					panel.Accepted += new EventHandler(PanelAccepted_Handler);
				
					// Docking fills the tab page, so the panel resizes along with the tab control.
					panel.Dock = DockStyle.Fill;
					myTabPage.Controls.Add(panel);
					stiTabControl2.Controls.Add(myTabPage);

					_panels.Add(panel);
				}
			}

			// The state is cleared first and each view is then refilled from the client. This runs
			// only after the event subscriptions and the product panels exist. EnableDisableItems
			// comes last, after every refresh call has run.
			ClearState();
			RefreshAvailableUpdates();
			RefreshStorage();
			RefreshTask();
			RefreshSettings();
			EnableDisableItems();

			// Set at the very end, so this caption wins over any text assigned earlier during
			// construction.
			this.Text = MAIN_CAPTION;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed objects are touched only when disposing is true, meaning the call came from
			// Dispose() rather than from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if (_application != null)
				{
					// Removing a newly created delegate works because delegates compare equal when
					// they have the same target and method, so each line cancels the matching
					// subscription made in the public constructor.
					_application.LiveUpdateClient.Update								-= new LiveUpdateClientEventHandler(LiveUpdateClient_Update);
					_application.LiveUpdateClient.Error									-= new LiveUpdateClientErrorEventHandler(LiveUpdateClient_Error); 
					_application.LiveUpdateClient.ResourceUpdate						-= new LiveUpdateClientResourceEventHandler(LiveUpdateClient_ResourceUpdate);
					_application.LiveUpdateClient.Connected								-= new LiveUpdateClientEventHandler(LiveUpdateClient_Connected);
					_application.LiveUpdateClient.Disconnected							-= new LiveUpdateClientEventHandler(LiveUpdateClient_Disconnected);
					_application.LiveUpdateClient.TaskComplete							-= new LiveUpdateClientTaskEventHandler(LiveUpdateClient_TaskComplete);
					_application.LiveUpdateClient.TaskError								-= new LiveUpdateClientTaskEventHandler(LiveUpdateClient_TaskError);
					_application.LiveUpdateClient.NewResources                          -= new LiveUpdateClientResourcesEventHandler(LiveUpdateClient_NewResources);
					_application.LiveUpdateClient.ServerUpdate                          -= new LiveUpdateClientResourceEventHandler(LiveUpdateClient_ServerUpdate);
					_application.LiveUpdateClient.DownloadComplete                      -= new LiveUpdateClientResourceEventHandler(LiveUpdateClient_DownloadComplete);
					_application.LiveUpdateClient.DownloadError							-= new LiveUpdateClientResourceEventHandler(LiveUpdateClient_DownloadError);
					_application.LiveUpdateClient.DiagnosticReport						-= new LiveUpdateClientDiagnosticEventHandler(LiveUpdateClient_DiagnosticReport);
					_application.LiveUpdateClient.InstalledResourcesUpdate				-= new LiveUpdateClientEventHandler(LiveUpdateClient_InstalledResourcesUpdate);
				}
			}
			// Reached on both the disposing and the finalizer path, so the base form always runs
			// its own cleanup.
			base.Dispose( disposing );
		}
		#endregion
	}
}
