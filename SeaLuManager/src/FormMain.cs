/*
 * Runs a single-instance tray manager. Main starts the service and quits on "/start". If another
 * instance already listens on the shared IPC name, Main forwards a Close or ProcessStart message
 * to it and exits; otherwise it runs a hidden 1x1 form. On load the form opens the IPC server and
 * either shows the console or, with "/silent", starts the live-update component directly. Tray
 * clicks, IPC messages and a one-second exit poll all lead into the same show-console and close
 * handlers, and closing stops the component, disposes the server and icon, then ends the message
 * loop.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using SolnoRa.Common;
using SolnoRa.Common.IPC;
using SolnoRa.LiveUpdate;
using SolnoRa.LiveUpdate.UI;
using SolnoRa.LiveUpdate.Common;

namespace SeaLuManager
{
	public class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Main's Client and FormMain_Load's Server must use the same name, or a second launch
		/// cannot find the first.
		/// </summary>
		private const string SERVER_NAME = "sealumanager";
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private LiveUpdateApplication liveUpdateApplication;
		private System.Windows.Forms.ContextMenu popupMenu;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mnuShowPanel;
		private System.Windows.Forms.MenuItem mnuClose;
		private System.Windows.Forms.ImageList ilMenu;
		private System.Windows.Forms.MenuItem mnuConnection;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.Timer tmrCanExit;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set in FormMain_Load, so it exists only in the instance that runs the form.
		/// </summary>
		private Server _ipcServer;

		/// <summary>
		/// Costruttore di default.
		/// </summary>
		public FormMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
			this.liveUpdateApplication = new SolnoRa.LiveUpdate.UI.LiveUpdateApplication(this.components);
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.popupMenu = new System.Windows.Forms.ContextMenu();
			this.mnuConnection = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mnuShowPanel = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuClose = new System.Windows.Forms.MenuItem();
			this.ilMenu = new System.Windows.Forms.ImageList(this.components);
			this.tmrCanExit = new System.Windows.Forms.Timer(this.components);
			// 
			// liveUpdateApplication
			// 
			this.liveUpdateApplication.CurrentForm = null;
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = this.popupMenu;
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
			this.notifyIcon.Text = "Gartevia Live Update Manager";
			this.notifyIcon.Visible = true;
			this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			// 
			// popupMenu
			// 
			this.popupMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuConnection,
																					  this.menuItem3,
																					  this.mnuShowPanel,
																					  this.menuItem2,
																					  this.mnuClose});
			this.popupMenu.Popup += new System.EventHandler(this.popupMenu_Popup);
			// 
			// mnuConnection
			// 
			this.mnuConnection.Index = 0;
			this.mnuConnection.Text = "Disconnetti";
			this.mnuConnection.Click += new System.EventHandler(this.mnuConnection_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "-";
			// 
			// mnuShowPanel
			// 
			this.mnuShowPanel.Index = 2;
			this.mnuShowPanel.Text = "Pannello di controllo";
			this.mnuShowPanel.Click += new System.EventHandler(this.mnuShowPanel_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 3;
			this.menuItem2.Text = "-";
			// 
			// mnuClose
			// 
			this.mnuClose.DefaultItem = true;
			this.mnuClose.Index = 4;
			this.mnuClose.Shortcut = System.Windows.Forms.Shortcut.AltF4;
			this.mnuClose.Text = "Chiudi";
			this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
			// 
			// ilMenu
			// 
			this.ilMenu.ImageSize = new System.Drawing.Size(16, 16);
			this.ilMenu.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tmrCanExit
			// 
			this.tmrCanExit.Enabled = true;
			this.tmrCanExit.Interval = 1000;
			this.tmrCanExit.Tick += new System.EventHandler(this.tmrCanExit_Tick);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1, 1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Location = new System.Drawing.Point(-1, -1);
			this.MaximumSize = new System.Drawing.Size(1, 1);
			this.MinimumSize = new System.Drawing.Size(1, 1);
			this.Name = "FormMain";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.VisibleChanged += new System.EventHandler(this.FormMain_VisibleChanged);

		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Add the event handler for handling UI thread exceptions to the event.
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            Application.EnableVisualStyles();
            Application.DoEvents();

			// Starting the service needs no form and no instance check, so the process exits right
			// after.
			if (CommandLineContains("/start"))
			{
				LiveUpdateEnvironment.Istance.StartService();
				Application.Exit();
				return;
			}

			// ServerRunning true means an earlier instance holds SERVER_NAME. This launch then
			// only passes on "/exit" as Close or anything else as ProcessStart, and quits.
			Client c = new Client(SERVER_NAME);
			if (c.ServerRunning)
			{
				if (CommandLineContains("/exit"))
				{
			        c.SendMessage( new SolnoRa.Common.IPC.Message ( MessageCode.Close ) );					
				} else {
			        c.SendMessage( new SolnoRa.Common.IPC.Message ( MessageCode.ProcessStart ) ); 
				}
				Application.Exit();
			}
			else
			{
				Application.Run(new FormMain());
			}
		}

		/// <summary>
		/// Compares each argument whole and without case, including the executable path; "/START"
		/// matches "/start", "/start=1" does not.
		/// </summary>
		private static bool  CommandLineContains(string searchArg)
		{
			foreach( string arg in System.Environment.GetCommandLineArgs() ) 
			{
				if (String.Compare (arg, searchArg, true) == 0)
				{
					return true;
				}
			}
			return false;			
		}

		private void FormMain_Load(object sender, System.EventArgs e)
		{	
			bool silentStart = false;

			// Hidden before anything else runs, so the 1x1 form never flashes.
			this.Visible = false;

			foreach( string arg in System.Environment.GetCommandLineArgs() ) 
			{
				switch (arg.ToLower())
				{
					case "/silent":
						silentStart = true;				
						break;

				}
			}

			// A failure to open the IPC server is swallowed, and the form still loads.
			try
			{
				_ipcServer = new Server(SERVER_NAME); 
				_ipcServer.MessageReceived += new Server.MessageReceivedEventHandler( _ipcServer_MessageReceived ); 
				_ipcServer.Initialize();
			}
			catch
			{
			}
			
			try
			{
				if (!silentStart)
				{
					liveUpdateApplication.ShowConsole();
				}
				else
				{
					liveUpdateApplication.Start();
				}
			}
			catch{}

		}

		private void FormMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				liveUpdateApplication.Stop();
			}
			catch{}
			try
			{
				_ipcServer.Dispose();
			}
			catch{}
			notifyIcon.Dispose();

			// Under Mono Application.Exit raises Closing again on this form: unhooked first, so it runs once.
			this.Closing -= new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
			Application.Exit();
		}


		/// <summary>
		/// Reached from the menu item, the IPC Close message and the exit timer alike.
		/// </summary>
		private void mnuClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
			// Under Mono a form does not close while a modal one (the control panel) is open, and
			// the quit posted from inside that loop is lost: the process is then left directly.
			if (!this.IsDisposed)
			{
				Application.Exit();
				Environment.Exit(0);
			}
		}

		private void mnuShowPanel_Click(object sender, System.EventArgs e)
		{
			liveUpdateApplication.ShowConsole();
		}


		private void mnuConnection_Click(object sender, System.EventArgs e)
		{
			// Acts as a toggle. When disconnected it starts, and on failure shows the error and
			// opens server selection. When connected it stops.
			if (!liveUpdateApplication.IsConnected)
			{
				try
				{
					liveUpdateApplication.Start();	
				}
				catch(Exception exc)
				{
					liveUpdateApplication.Exclamation(string.Format("Si è verificato un errore nel tentativo di connessione.\r\nErrore: {0}\r\n\r\nModificare le impostazioni del server o contattare l'amministratore di sistema.\r\nNB: Per modificare le impostazioni andare su Pannello di controllo --> Server.", exc.Message));	
					liveUpdateApplication.ShowServerSelection();
				}

			} else {
				liveUpdateApplication.Stop();
			}
		}

		private void popupMenu_Popup(object sender, System.EventArgs e)
		{
			// The label is set each time the menu opens, so it matches the connection state at
			// that moment.
			this.Visible = false;
			if (liveUpdateApplication.IsConnected) 
			{
				this.mnuConnection.Text = "Disconnetti dal servizio";
			} else {
				this.mnuConnection.Text = "Connetti al servizio";				
			}
		}

		private void _ipcServer_MessageReceived(object sender, MessageReceivedEventArgs e)
		{
			// Codes other than these two are ignored. The double-click handler reads neither
			// argument, so nulls are passed.
			switch (e.Message.Code)
			{
				case SolnoRa.Common.IPC.MessageCode.ProcessStart:
					notifyIcon_DoubleClick(null, null);
					break;
				case SolnoRa.Common.IPC.MessageCode.Close:
					mnuClose_Click(this, new System.EventArgs());
					break;
			}
		}

		/// <summary>
		/// Runs every 1000 ms. Exceptions are swallowed, so a failing CanExit is simply tried again
		/// next tick.
		/// </summary>
		private void tmrCanExit_Tick(object sender, System.EventArgs e)
		{

			try
			{
				if (liveUpdateApplication.CanExit())
				{
					this.mnuClose_Click(this, new System.EventArgs());
				}
			}
			catch{}

		}

		private void notifyIcon_DoubleClick(object sender, System.EventArgs e)
		{
			this.Visible = false;
			liveUpdateApplication.ShowConsole();

		}

		private void FormMain_VisibleChanged(object sender, System.EventArgs e)
		{
			// Hides the form again whenever anything shows it, keeping the borderless 1x1 window
			// out of sight.
			if (this.Visible)
			{
				this.Visible = false;
			}
		}

		/// <summary>
		/// Writes only when "SEADEUG" parses to 1. If it is unset, another number or not numeric
		/// (the parse throws and is caught), nothing is written. The exception is never shown to
		/// the user.
		/// </summary>
		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			try
			{
				string debugSetting = Environment.GetEnvironmentVariable("SEADEUG");
				if (debugSetting!=null)
				{
					int debugLevel = int.Parse(debugSetting);
					if (debugLevel == 1)
					{
						using (System.IO.StreamWriter w = new System.IO.StreamWriter(@"c:\liveupdate.log", true))
						{
							w.WriteLine(e.Exception.StackTrace);
						}
					}
				}
			}
			catch { }
		}
	}
}
