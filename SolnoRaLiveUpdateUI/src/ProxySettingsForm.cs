/*
 * Edits the proxy settings held in the server state. The constructor copies them into the
 * controls, and DoValidation writes them back into the same ProxySettings object once its one
 * check passes. The three radio buttons choose the connection type. EnableDisableItems runs at
 * load and whenever the proxy button or the authentication choice changes, and enables each field
 * only where it applies.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SolnoRa.Common;
using SolnoRa.LiveUpdate.Common.UI;
using Stimulsoft.Controls;

namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Impostazioni del proxy con cui il server raggiunge il servizio aggiornamenti.
	/// </summary>
	public class ProxySettingsForm : LiveUpdateDialogBase
	{
		private LiveUpdateApplication _application;
		private StiRadioButton rbNoProxy;
		private StiRadioButton rbDefaultProxy;
		private StiRadioButton rbProxy;
		private StiTextBox txtProxy;
		private StiComboBox cmbAuthentication;
		private StiTextBox txtUsername;
		private StiTextBox txtPassword;

		public ProxySettingsForm(LiveUpdateApplication application)
		{
			_application = application;
			InitializeComponent();

			ProxySettings proxy = _application.ServerState.Settings.Proxy;
			rbNoProxy.Checked = proxy.ConnectionType == ProxySettingsConnectionTypes.NoProxy;
			rbDefaultProxy.Checked = proxy.ConnectionType == ProxySettingsConnectionTypes.DefaultProxy;
			rbProxy.Checked = proxy.ConnectionType == ProxySettingsConnectionTypes.Proxy;
			// Only the first entry of the proxy list is shown and edited; an empty list gives an
			// empty box.
			txtProxy.Text = proxy.Proxys.Count > 0 ? proxy.Proxys[0] : string.Empty;
			// The combo index is the authentication type cast to int, so the item order (none,
			// Basic, NTLM) must follow the enum's values.
			cmbAuthentication.SelectedIndex = (int)proxy.AuthenticationType;
			txtUsername.Text = proxy.Username;
			txtPassword.Text = proxy.GetPassword();
			// Called explicitly because the handlers only run when a control changes from its
			// default, which may not happen while loading.
			EnableDisableItems(this, EventArgs.Empty);
		}

		private void InitializeComponent()
		{
			this.rbNoProxy = new StiRadioButton { Location = new Point(12, 12), Size = new Size(320, 18), Text = "Connessione diretta a internet" };
			this.rbDefaultProxy = new StiRadioButton { Location = new Point(12, 34), Size = new Size(320, 18), Text = "Usa le impostazioni proxy del sistema" };
			this.rbProxy = new StiRadioButton { Location = new Point(12, 56), Size = new Size(156, 18), Text = "Proxy (host:porta)" };
			this.txtProxy = new StiTextBox { Location = new Point(170, 55), Size = new Size(162, 21) };
			this.cmbAuthentication = new StiComboBox { Location = new Point(170, 88), Size = new Size(162, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			this.cmbAuthentication.Items.AddRange(new object[] { "Nessuna", "Basic", "NTLM (dominio\\utente)" });
			this.txtUsername = new StiTextBox { Location = new Point(170, 116), Size = new Size(162, 21) };
			this.txtPassword = new StiTextBox { Location = new Point(170, 144), Size = new Size(162, 21), PasswordChar = '*' };
			this.rbProxy.CheckedChanged += new EventHandler(EnableDisableItems);
			this.cmbAuthentication.SelectedIndexChanged += new EventHandler(EnableDisableItems);
			this.Controls.AddRange(new Control[] { rbNoProxy, rbDefaultProxy, rbProxy, txtProxy, cmbAuthentication, txtUsername, txtPassword,
				new Label { Location = new Point(30, 91), Size = new Size(130, 16), Text = "Autenticazione" },
				new Label { Location = new Point(30, 119), Size = new Size(130, 16), Text = "Utente" },
				new Label { Location = new Point(30, 147), Size = new Size(130, 16), Text = "Password" } });
			this.ClientSize = new Size(344, 212);
			this.Text = "Impostazioni proxy";
		}

		/// <summary>
		/// Indirizzo e credenziali servono solo con un proxy indicato esplicitamente.
		/// </summary>
		private void EnableDisableItems(object sender, EventArgs e)
		{
			txtProxy.Enabled = cmbAuthentication.Enabled = rbProxy.Checked;
			// Credentials need both an explicit proxy and an authentication type other than index
			// 0, none.
			txtUsername.Enabled = txtPassword.Enabled = rbProxy.Checked && cmbAuthentication.SelectedIndex > 0;
		}

		public override bool DoValidation()
		{
			if (rbProxy.Checked && txtProxy.Text.Trim().Length == 0)
			{
				_application.Exclamation("Inserire l'indirizzo del proxy.");
				txtProxy.Focus();
				return false;
			}
			ProxySettings proxy = _application.ServerState.Settings.Proxy;
			proxy.ConnectionType = rbProxy.Checked ? ProxySettingsConnectionTypes.Proxy :
				rbDefaultProxy.Checked ? ProxySettingsConnectionTypes.DefaultProxy : ProxySettingsConnectionTypes.NoProxy;
			// The list is rebuilt to hold at most the one trimmed address. A blank box leaves it
			// empty, which validation allows only when no explicit proxy is chosen.
			proxy.Proxys.Clear();
			if (txtProxy.Text.Trim().Length > 0)
				proxy.Proxys.Add(txtProxy.Text.Trim());
			proxy.AuthenticationType = (ProxySettingsAuthenticationTypes)cmbAuthentication.SelectedIndex;
			proxy.Username = txtUsername.Text;
			// Username and password are stored even while their fields are disabled, so previously
			// saved values are kept.
			proxy.SetPassword(txtPassword.Text);
			return true;
		}

		public override Control FirstControl
		{
			get { return rbProxy.Checked ? (Control)txtProxy : rbNoProxy; }
		}
	}
}
