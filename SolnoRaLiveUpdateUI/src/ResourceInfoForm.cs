/*
 * Shows a read-only view of one pending update. The constructor fills a property list from the
 * resource and the server state. When the resource has contents, it also fills a second list with
 * one row per module. NewList builds both detail-view lists, and a single Close button is both the
 * accept and the cancel button.
 */
using System.Drawing;
using System.Windows.Forms;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.UI;
using Stimulsoft.Controls;

namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Dettagli di un aggiornamento e dei moduli che contiene.
	/// </summary>
	public class ResourceInfoForm : DialogBase
	{
		private ListView lvDetails;
		private ListView lvModules;

		public ResourceInfoForm(LiveUpdateApplication application, PendingResource resource)
		{
			InitializeComponent();

			AddDetail("Descrizione", resource.Description);
			AddDetail("File", resource.Name);
			AddDetail("Data di rilascio", resource.ReleaseDate.ToString("dd/MM/yyyy"));
			AddDetail("Versione", resource.Version);
			// The size is divided by 1024 and shown with no decimals, so 2048 bytes shows as 2 KB.
			AddDetail("Dimensione", (resource.Size / 1024).ToString("0") + " KB");
			if (resource.Contents != null)
				AddDetail("Prodotto", resource.Contents.Name);
			AddDetail("Installabile", resource.CanInstall ? "Sì" : "No");
			// A resource counts as installed when the lookup by Id in the server's installed list
			// returns something other than null.
			AddDetail("Installato", application.ServerState.InstalledResources[resource.Id] != null ? "Sì" : "No");

			if (resource.Contents != null)
			{
				foreach (Module module in resource.Contents.GetModules())
				{
					lvModules.Items.Add(new ListViewItem(new string[] { module.Name, module.Description, module.Version, module.MinimumVersion }));
				}
			}
			this.Text = "Informazioni su '" + resource.Description + "'";
		}

		private void InitializeComponent()
		{
			this.lvDetails = NewList(new Point(12, 12), new Size(440, 150), "Proprietà", "Valore");
			this.lvDetails.Columns[0].Width = 120;
			this.lvDetails.Columns[1].Width = 300;
			this.lvModules = NewList(new Point(12, 190), new Size(440, 120), "Modulo", "Descrizione", "Versione", "Versione minima");
			StiButton cmdClose = new StiButton();
			cmdClose.Text = "Chiudi";
			cmdClose.DialogResult = DialogResult.OK;
			cmdClose.Location = new Point(377, 322);
			cmdClose.Size = new Size(75, 23);
			this.Controls.Add(new Label { Location = new Point(12, 172), Size = new Size(200, 16), Text = "Moduli contenuti:" });
			this.Controls.Add(cmdClose);
			this.AcceptButton = cmdClose;
			this.CancelButton = cmdClose;
			this.ClientSize = new Size(464, 356);
		}

		private ListView NewList(Point location, Size size, params string[] columns)
		{
			ListView list = new ListView();
			list.View = View.Details;
			list.FullRowSelect = true;
			list.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			list.Location = location;
			list.Size = size;
			foreach (string column in columns)
				list.Columns.Add(column, 105);
			this.Controls.Add(list);
			return list;
		}

		private void AddDetail(string name, string value)
		{
			lvDetails.Items.Add(new ListViewItem(new string[] { name, value }));
		}
	}
}
