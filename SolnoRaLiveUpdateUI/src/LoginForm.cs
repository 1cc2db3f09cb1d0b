/*
 * Asks for the account password before the control panel unlocks. DoValidation compares the typed
 * text with the password in the server settings and returns true on a match. On a mismatch it
 * shows an error, selects the text and keeps focus in the box so the user can retype at once.
 */
using System.Drawing;
using System.Windows.Forms;
using SolnoRa.LiveUpdate.Common.UI;
using Stimulsoft.Controls;

namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Richiesta della password per sbloccare il pannello di controllo.
	/// </summary>
	public class LoginForm : LiveUpdateDialogBase
	{
		private LiveUpdateApplication _application;
		private StiTextBox txtPassword;
		private Label lblError;

		public LoginForm(LiveUpdateApplication application)
		{
			_application = application;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.txtPassword = new StiTextBox();
			this.txtPassword.Location = new Point(12, 52);
			this.txtPassword.Size = new Size(300, 21);
			this.txtPassword.PasswordChar = '*';
			this.lblError = new Label();
			this.lblError.ForeColor = Color.Red;
			this.lblError.Location = new Point(12, 80);
			this.lblError.Size = new Size(300, 16);
			this.Controls.Add(new Label { Location = new Point(12, 12), Size = new Size(300, 36), Text = "Il pannello di controllo è protetto.\r\nInserire la password dell'account per sbloccarlo:" });
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblError);
			this.ClientSize = new Size(324, 140);
			this.Text = "Sblocco pannello di controllo";
		}

		/// <summary>
		/// Accetta solo la password dell'account memorizzata nelle impostazioni del server.
		/// </summary>
		public override bool DoValidation()
		{
			if (_application.ServerState.Settings.CheckPassword(txtPassword.Text))
				return true;
			lblError.Text = "Password errata.";
			txtPassword.SelectAll();
			txtPassword.Focus();
			return false;
		}

		public override Control FirstControl
		{
			get { return this.txtPassword; }
		}
	}
}
