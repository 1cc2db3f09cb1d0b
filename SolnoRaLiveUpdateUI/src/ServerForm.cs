/*
 * Page for entering the server host and controlling the live update service on that host. The
 * parameterless constructor picks how the service controller runs from the product edition. The
 * application constructor loads host and port from ServerInformation, then points the controller
 * at the host and sets the button states. Leaving the server box repeats that step. DoValidation
 * saves the values, starts the application and returns true only when nothing throws.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolnoRa.LiveUpdate.Runtime;
using SolnoRa.LiveUpdate.Common.UI;
using SolnoRa.Common;
using Stimulsoft.Controls;

namespace SolnoRa.LiveUpdate.UI
{
	public class ServerForm : LiveUpdateSplashBase
	{
		private System.Windows.Forms.Label label4;
		private PictureBox pictureBox1;
		private Label label1;
		private StiTextBox txtPort;
		private StiTextBox txtServer;
		private System.ComponentModel.IContainer components;
				
		private LiveUpdateApplication _application;

		private System.ServiceProcess.ServiceController serviceController1;
		private LiveUpdateServiceController myServiceController;
		private System.Windows.Forms.Label lblServiceState;
		private StiToolButton cmdStopService;
		private StiToolButton cmdPlayService;
		private System.Windows.Forms.ImageList ilButtons;
		private System.Windows.Forms.Label label2;

		/// <summary>
		/// Runs as stand-alone by default, and as a service only for the enterprise edition.
		/// </summary>
		public ServerForm()
		{
			InitializeComponent();
			LiveUpdateServerRunningType runningType = LiveUpdateServerRunningType.RunAsStandAlone;
			if (LiveUpdateEnvironment.Istance.ProductVersion == LiveUpdateEnvironment.LUVersion.EnterpriseEdition)
			{
				runningType = LiveUpdateServerRunningType.RunAsService;
			}
			myServiceController = new LiveUpdateServiceController(runningType);
		}

		public ServerForm(LiveUpdateApplication application) : this()
		{
			// La pagina di avvio
			_application = application;
			// Aggiorna i dati visualizzati
			this.txtServer.Text = _application.ServerInformation.Server;
			// The port box is read-only, so it always shows the stored port, which DoValidation
			// parses back.
			this.txtPort.Text = _application.ServerInformation.Port.ToString();

			// Inizializza il controllo del servizio
			RefreshSettings();
			// RefreshSettings must run first, because the state read here depends on the
			// controller's MachineName.
			EnableDisableItems();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The service controller is disposed together with the form.
				myServiceController.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Codice generato da Progettazione Windows Form
		/// <summary>
		/// Metodo necessario per il supporto della finestra di progettazione. Non modificare
		/// il contenuto del metodo con l'editor di codice.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ServerForm));
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtPort = new Stimulsoft.Controls.StiTextBox();
			this.txtServer = new Stimulsoft.Controls.StiTextBox();
			this.serviceController1 = new System.ServiceProcess.ServiceController();
			this.lblServiceState = new System.Windows.Forms.Label();
			this.cmdStopService = new Stimulsoft.Controls.StiToolButton();
			this.ilButtons = new System.Windows.Forms.ImageList(this.components);
			this.cmdPlayService = new Stimulsoft.Controls.StiToolButton();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.ForeColor = System.Drawing.Color.White;
			this.label4.Location = new System.Drawing.Point(88, 84);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(302, 31);
			this.label4.TabIndex = 508;
			this.label4.Text = "Inserire le impostazioni del server su cui si vuole effettuare la connessione:";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(21, 86);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 48);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 509;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(93, 134);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(66, 13);
			this.label1.TabIndex = 505;
			this.label1.Text = "Server";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtPort
			// 
			this.txtPort.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtPort.Location = new System.Drawing.Point(167, 160);
			this.txtPort.Name = "txtPort";
			this.txtPort.ReadOnly = true;
			this.txtPort.Size = new System.Drawing.Size(56, 21);
			this.txtPort.TabIndex = 503;
			this.txtPort.Text = "";
			this.txtPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// txtServer
			// 
			this.txtServer.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtServer.Location = new System.Drawing.Point(167, 130);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(142, 21);
			this.txtServer.TabIndex = 504;
			this.txtServer.Text = "";
			this.txtServer.Validated += new System.EventHandler(this.txtServer_Validated);
			// 
			// lblServiceState
			// 
			this.lblServiceState.BackColor = System.Drawing.Color.Transparent;
			this.lblServiceState.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblServiceState.ForeColor = System.Drawing.Color.White;
			this.lblServiceState.Location = new System.Drawing.Point(169, 192);
			this.lblServiceState.Name = "lblServiceState";
			this.lblServiceState.Size = new System.Drawing.Size(213, 17);
			this.lblServiceState.TabIndex = 512;
			this.lblServiceState.Text = "Stato del servizio";
			// 
			// cmdStopService
			// 
			this.cmdStopService.Draw3DButton = false;
			this.cmdStopService.DropDownMenu = null;
			this.cmdStopService.ForeColor = System.Drawing.Color.White;
			this.cmdStopService.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cmdStopService.ImageIndex = 1;
			this.cmdStopService.ImageList = this.ilButtons;
			this.cmdStopService.Location = new System.Drawing.Point(233, 213);
			this.cmdStopService.Name = "cmdStopService";
			this.cmdStopService.Size = new System.Drawing.Size(66, 28);
			this.cmdStopService.TabIndex = 511;
			this.cmdStopService.Text = "Arresta";
			this.cmdStopService.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.cmdStopService.Click += new System.EventHandler(this.cmdStopService_Click);
			// 
			// ilButtons
			// 
			this.ilButtons.ImageSize = new System.Drawing.Size(16, 16);
			this.ilButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtons.ImageStream")));
			this.ilButtons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// cmdPlayService
			// 
			this.cmdPlayService.Draw3DButton = false;
			this.cmdPlayService.DropDownMenu = null;
			this.cmdPlayService.ForeColor = System.Drawing.Color.White;
			this.cmdPlayService.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cmdPlayService.ImageIndex = 0;
			this.cmdPlayService.ImageList = this.ilButtons;
			this.cmdPlayService.Location = new System.Drawing.Point(169, 213);
			this.cmdPlayService.Name = "cmdPlayService";
			this.cmdPlayService.Size = new System.Drawing.Size(60, 28);
			this.cmdPlayService.TabIndex = 510;
			this.cmdPlayService.Text = "Avvia";
			this.cmdPlayService.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.cmdPlayService.Click += new System.EventHandler(this.cmdPlayService_Click);
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.ForeColor = System.Drawing.Color.White;
			this.label2.Location = new System.Drawing.Point(93, 164);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(66, 13);
			this.label2.TabIndex = 513;
			this.label2.Text = "Porta";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ServerForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(396, 288);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblServiceState);
			this.Controls.Add(this.cmdStopService);
			this.Controls.Add(this.cmdPlayService);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPort);
			this.Controls.Add(this.txtServer);
			this.Name = "ServerForm";
			this.Controls.SetChildIndex(this.txtServer, 0);
			this.Controls.SetChildIndex(this.txtPort, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.pictureBox1, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.cmdPlayService, 0);
			this.Controls.SetChildIndex(this.cmdStopService, 0);
			this.Controls.SetChildIndex(this.lblServiceState, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.ResumeLayout(false);

		}
		#endregion

		public override bool DoValidation()
		{
			bool ret = false;
			// An empty host shows a message, moves focus to the box and returns false.
			if (txtServer.Text.Length == 0)
			{
                _application.Exclamation("Inserire l'indirizzo del server.");
				txtServer.Focus();
			}
			else
			{
				try
				{
					_application.ServerInformation.Server = txtServer.Text;
					// A port that is not numeric makes int.Parse throw, which is reported by the
					// catch below.
					_application.ServerInformation.Port = int.Parse(txtPort.Text);

					// The settings are written before Start, so they are saved even when the
					// connection then fails.
					_application.ServerInformation.Write();
					_application.Start();

					ret = true;
				}
				catch (Exception ex)
				{
					// The message names the port from the box so that it can be opened in the
					// firewall.
					_application.Exclamation("Si è verificato un errore nel tentativo di connessione." +
						"\r\nErrore: " + ex.Message + "\r\n\r\nModificare le impostazioni del server o contattare l'amministratore di sistema."
						+ "\r\n\r\nNB: Il problema potrebbe essere causato da una non corretta configurazione del firewall sulla postazione server, é quindi necessario abilitare la porta "
						+ this.txtPort.Text + ".");
				}
			}
			return ret;
		}

		public override Control FirstControl
		{
			get
			{
				return this.txtServer;
			}
		}

		#region Gestione controllo del servizio

		private void EnableDisableItems()
		{
			try
			{
				myServiceController.Refresh();
				// Both buttons are disabled first, so they stay off if reading State throws. Start
				// is enabled only when the service is Stopped and stop only when it is Running;
				// any other state leaves both disabled.
				cmdPlayService.Enabled = false;
				cmdStopService.Enabled = false;
				try
				{
					cmdPlayService.Enabled = (myServiceController.State == ServiceState.Stopped);
					cmdStopService.Enabled = (myServiceController.State == ServiceState.Running);
				}
				catch
				{
				}
				
				try
				{
					switch(myServiceController.State)
					{
						case ServiceState.Running:
							lblServiceState.Text = "Servizio attivo";
							lblServiceState.ForeColor = Color.Blue;
							break;

						case ServiceState.Stopped:
							lblServiceState.Text = "Servizio arrestato";
							lblServiceState.ForeColor = Color.Red;
							break;

						default:
							lblServiceState.Text = "Servizio non disponibile";
							lblServiceState.ForeColor = Color.Red;
							break;
					}
				}
				catch
				{
					lblServiceState.Text = "Servizio non disponibile.";
					lblServiceState.ForeColor = Color.Red;
				}
			}
			catch
			{
			}
		}

		private void RefreshSettings()
		{
			/* Refresh nome server */
			try
			{
				// DNS turns the typed name into the host's canonical name. If resolution fails,
				// the raw text is used.
				myServiceController.MachineName = System.Net.Dns.Resolve(txtServer.Text).HostName;
			}
			catch
			{
				try
				{
					myServiceController.MachineName = txtServer.Text;
				}
				catch
				{
				}
			}
			// ToLower makes the comparison case-insensitive, so "LocalHost" also becomes ".", the
			// local machine for the service controller.
			switch(myServiceController.MachineName.ToLower())
			{
				case "localhost":
					myServiceController.MachineName = ".";
					break;
			}
		}

		private void cmdPlayService_Click(object sender, System.EventArgs e)
		{
			try
			{
				// StartAndWait blocks the UI thread until the call returns. Errors are shown, and
				// the buttons are refreshed either way.
				myServiceController.StartAndWait();
			}
			catch(Exception err)
			{
				_application.Exclamation(err.Message);
			}
			EnableDisableItems();
		}

		private void cmdStopService_Click(object sender, System.EventArgs e)
		{
			try
			{
				myServiceController.StopAndWait();
			}
			catch(Exception err)
			{
				_application.Exclamation(err.Message);
			}
			EnableDisableItems();
		}

		private void txtServer_Validated(object sender, System.EventArgs e)
		{
			// Runs after the box is validated, so the service state shown follows the newly
			// entered host.
			RefreshSettings();
			EnableDisableItems();
		}
		#endregion


	}
}
