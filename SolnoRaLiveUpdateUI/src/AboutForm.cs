/*
 * Shows the product name, the running LiveUpdateApplication version and a single OK button that
 * both Enter and Escape trigger.
 */
using System.Drawing;
using System.Windows.Forms;
using SolnoRa.LiveUpdate.Common.UI;
using Stimulsoft.Controls;

namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Informazioni su Live Update: nome e versione.
	/// </summary>
	public class AboutForm : DialogBase
	{
		public AboutForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			StiButton cmdOk = new StiButton();
			cmdOk.Text = "OK";
			cmdOk.DialogResult = DialogResult.OK;
			cmdOk.Location = new Point(217, 100);
			cmdOk.Size = new Size(75, 23);
			this.Controls.Add(new Label { Location = new Point(12, 16), Size = new Size(280, 20), Font = new Font("Tahoma", 12F, FontStyle.Bold), Text = "Gartevia Live Update" });
			this.Controls.Add(new Label { Location = new Point(12, 44), Size = new Size(280, 16), Text = "Versione " + LiveUpdateApplication.Version.ToString() });
			this.Controls.Add(new Label { Location = new Point(12, 64), Size = new Size(280, 16), Text = "Pannello di controllo degli aggiornamenti." });
			this.Controls.Add(cmdOk);
			this.AcceptButton = cmdOk;
			this.CancelButton = cmdOk;
			this.ClientSize = new Size(304, 135);
			this.Text = "Informazioni su Live Update";
		}
	}
}
