/*
 * Edits the scheduled download task and two server settings applied after a download. RedrawTask
 * maps the task onto three choices: download every few hours (Custom mode), download daily or
 * weekly at a fixed hour, or off. DoValidation turns the choice back into the task's mode and next
 * start date, and saves the check boxes into the server settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Common.UI;
using SolnoRa.Runtime.Services.Schedulation;
using Stimulsoft.Controls;

namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Pianificazione del download degli aggiornamenti e opzioni che il server applica dopo il
	/// download.
	/// </summary>
	public class SchedDownloadForm : LiveUpdateDialogBase
	{
		private LiveUpdateApplication _application;
		private Task _task;
		private StiRadioButton rbImmediate;
		private StiRadioButton rbActivated;
		private StiRadioButton rbDeactivate;
		private StiComboBox cmbEvery;
		private StiComboBox cmbWhen;
		private StiComboBox cmbHour;
		private StiCheckBox chkMakeInstallable;
		private StiCheckBox chkStorageClean;

		public SchedDownloadForm(LiveUpdateApplication application, Task task)
		{
			_application = application;
			_task = task;
			InitializeComponent();
			RedrawTask();
		}

		private void InitializeComponent()
		{
			this.rbImmediate = new StiRadioButton { Location = new Point(12, 12), Size = new Size(230, 18), Text = "Scarica subito, verificando ogni" };
			this.cmbEvery = new StiComboBox { Location = new Point(250, 10), Size = new Size(50, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			this.rbActivated = new StiRadioButton { Location = new Point(12, 44), Size = new Size(70, 18), Text = "Scarica" };
			this.cmbWhen = new StiComboBox { Location = new Point(90, 42), Size = new Size(120, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			this.cmbWhen.Items.AddRange(new object[] { "tutti i giorni", "ogni domenica", "ogni lunedì", "ogni martedì", "ogni mercoledì", "ogni giovedì", "ogni venerdì", "ogni sabato" });
			this.cmbHour = new StiComboBox { Location = new Point(250, 42), Size = new Size(70, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			for (int k = 0; k < 24; k++)
			{
				this.cmbEvery.Items.Add(k + 1);
				this.cmbHour.Items.Add(k.ToString("00") + ".00");
			}
			this.rbDeactivate = new StiRadioButton { Location = new Point(12, 76), Size = new Size(300, 18), Text = "Disattiva i download automatici" };
			this.chkMakeInstallable = new StiCheckBox { Location = new Point(12, 116), Size = new Size(340, 18), Text = "Rendi installabili gli aggiornamenti scaricati" };
			this.chkStorageClean = new StiCheckBox { Location = new Point(12, 138), Size = new Size(340, 18), Text = "Dopo il download elimina gli aggiornamenti superati" };
			this.rbImmediate.CheckedChanged += new EventHandler(EnableDisableItems);
			this.rbActivated.CheckedChanged += new EventHandler(EnableDisableItems);
			this.Controls.AddRange(new Control[] { rbImmediate, cmbEvery, rbActivated, cmbWhen, cmbHour, rbDeactivate, chkMakeInstallable, chkStorageClean,
				new Label { Location = new Point(305, 14), Size = new Size(40, 16), Text = "ore" },
				new Label { Location = new Point(218, 46), Size = new Size(30, 16), Text = "alle" } });
			this.ClientSize = new Size(364, 204);
			this.Text = "Download aggiornamenti";
		}

		/// <summary>
		/// La modalità Custom scarica a intervalli di ore; le altre ogni giorno o in un giorno
		/// della settimana (indice 1..7 di cmbWhen = domenica..sabato) all'ora indicata.
		/// </summary>
		private void RedrawTask()
		{
			cmbEvery.SelectedIndex = Math.Min(Math.Max(_task.CustomHours, 1), 24) - 1;
			// Weekly tasks map Sunday (DayOfWeek 0) to index 1 through Saturday (6) to index 7;
			// any other mode shows index 0, every day.
			cmbWhen.SelectedIndex = _task.Mode == TaskStartModes.weekly ? (int)_task.Date.DayOfWeek + 1 : 0;
			// Without an assigned date, the hour defaults to index 10, which is 10.00.
			cmbHour.SelectedIndex = _task.DateAssigned ? _task.Date.Hour : 10;
			rbImmediate.Checked = _task.Activated && _task.Mode == TaskStartModes.Custom;
			rbActivated.Checked = _task.Activated && _task.Mode != TaskStartModes.Custom;
			rbDeactivate.Checked = !_task.Activated;
			chkMakeInstallable.Checked = _application.ServerState.Settings.MakeInstallable;
			chkStorageClean.Checked = _application.ServerState.Settings.StorageCleanAfterDownload;
			EnableDisableItems(this, EventArgs.Empty);
		}

		private void EnableDisableItems(object sender, EventArgs e)
		{
			cmbEvery.Enabled = rbImmediate.Checked;
			cmbWhen.Enabled = cmbHour.Enabled = rbActivated.Checked;
		}

		/// <summary>
		/// Il prossimo download è il primo momento futuro del giorno e dell'ora scelti; con
		/// "Scarica subito" è adesso. Disattivando cambia solo Activated.
		/// </summary>
		public override bool DoValidation()
		{
			_task.Activated = !rbDeactivate.Checked;
			if (rbImmediate.Checked)
			{
				_task.Mode = TaskStartModes.Custom;
				_task.CustomHours = cmbEvery.SelectedIndex + 1;
				_task.CustomMinute = 0;
				_task.Date = DateTime.Now;
			}
			else if (rbActivated.Checked)
			{
				DateTime dt = DateTime.Today.AddHours(cmbHour.SelectedIndex);
				if (cmbWhen.SelectedIndex > 0)
				{
					while (dt.DayOfWeek != (DayOfWeek)(cmbWhen.SelectedIndex - 1)) dt = dt.AddDays(1);
				}
				// A start already past moves a week ahead for a weekday, or a day ahead otherwise.
				// At 15.00 with every day at 10.00, the start becomes tomorrow at 10.00.
				if (dt < DateTime.Now) dt = dt.AddDays(cmbWhen.SelectedIndex > 0 ? 7 : 1);
				_task.Mode = cmbWhen.SelectedIndex > 0 ? TaskStartModes.weekly : TaskStartModes.daily;
				_task.Date = dt;
			}
			// Both settings are saved whatever the choice, even when downloads are turned off.
			_application.ServerState.Settings.MakeInstallable = chkMakeInstallable.Checked;
			_application.ServerState.Settings.StorageCleanAfterDownload = chkStorageClean.Checked;
			return true;
		}

		public override Control FirstControl
		{
			get { return rbImmediate.Checked ? rbImmediate : rbActivated.Checked ? rbActivated : rbDeactivate; }
		}
	}
}
