/*
 * Edits the update service account and the server's update folder: the constructor preloads
 * username and path from the application's server settings, and DoValidation writes the trimmed
 * fields back into that same Settings object and always accepts.
 */
using System.Drawing;
using System.Windows.Forms;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.UI;
using Stimulsoft.Controls;

namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Account del servizio aggiornamenti e cartella in cui il server memorizza gli aggiornamenti.
	/// </summary>
	public class ChangeAccount : LiveUpdateDialogBase
	{
		private LiveUpdateApplication _application;
		private StiTextBox txtUsername;
		private StiTextBox txtPassword;
		private StiTextBox txtStoragePath;

		public ChangeAccount(LiveUpdateApplication application)
		{
			_application = application;
			InitializeComponent();
			txtUsername.Text = _application.ServerState.Settings.Username;
			txtStoragePath.Text = _application.ServerState.Settings.StoragePath;
		}

		private void InitializeComponent()
		{
			this.txtUsername = new StiTextBox { Location = new Point(120, 30), Size = new Size(212, 21) };
			this.txtPassword = new StiTextBox { Location = new Point(120, 58), Size = new Size(212, 21), PasswordChar = '*' };
			this.txtStoragePath = new StiTextBox { Location = new Point(12, 134), Size = new Size(320, 21) };
			this.Controls.AddRange(new Control[] { txtUsername, txtPassword, txtStoragePath,
				new Label { Location = new Point(12, 8), Size = new Size(320, 16), Text = "Account del servizio aggiornamenti:" },
				new Label { Location = new Point(12, 33), Size = new Size(100, 16), Text = "Utente" },
				new Label { Location = new Point(12, 61), Size = new Size(100, 16), Text = "Password" },
				new Label { Location = new Point(120, 82), Size = new Size(212, 16), Text = "(vuota: resta quella attuale)" },
				new Label { Location = new Point(12, 112), Size = new Size(320, 16), Text = "Cartella degli aggiornamenti sul server:" } });
			this.ClientSize = new Size(344, 200);
			this.Text = "Modifica account";
		}

		public override bool DoValidation()
		{
			Settings settings = _application.ServerState.Settings;
			settings.Username = txtUsername.Text.Trim();
			// An empty box keeps the stored password, as the hint label says; otherwise the text
			// goes to SetPassword untrimmed, so spaces count.
			if (txtPassword.Text.Length > 0)
				settings.SetPassword(txtPassword.Text);
			settings.StoragePath = txtStoragePath.Text.Trim();
			return true;
		}

		public override Control FirstControl
		{
			get { return this.txtUsername; }
		}
	}
}
