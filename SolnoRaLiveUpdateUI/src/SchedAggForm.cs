/*
 * Edits the scheduled task that checks for updates. The constructor shows whether the task is
 * active and its interval in hours. DoValidation writes the choice back into the same Task object
 * and sets the next check one interval from now.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SolnoRa.LiveUpdate.Common.UI;
using SolnoRa.Runtime.Services.Schedulation;
using Stimulsoft.Controls;

namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Pianificazione della verifica degli aggiornamenti disponibili.
	/// </summary>
	public class SchedAggForm : LiveUpdateDialogBase
	{
		private LiveUpdateApplication _application;
		private Task _task;
		private StiRadioButton rbActivated;
		private StiRadioButton rbDeactivate;
		private StiComboBox cmbEvery;

		public SchedAggForm(LiveUpdateApplication application, Task task)
		{
			_application = application;
			_task = task;
			InitializeComponent();
			// The stored hours are clamped to 1..24 before becoming an index, so 0 selects index 0
			// (1 hour) and 30 selects index 23 (24 hours).
			cmbEvery.SelectedIndex = Math.Min(Math.Max(_task.CustomHours, 1), 24) - 1;
			rbActivated.Checked = _task.Activated;
			rbDeactivate.Checked = !_task.Activated;
		}

		private void InitializeComponent()
		{
			this.rbActivated = new StiRadioButton { Location = new Point(12, 12), Size = new Size(220, 18), Text = "Verifica automaticamente ogni" };
			this.cmbEvery = new StiComboBox { Location = new Point(240, 10), Size = new Size(50, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			for (int k = 1; k <= 24; k++) this.cmbEvery.Items.Add(k);
			this.rbDeactivate = new StiRadioButton { Location = new Point(12, 44), Size = new Size(300, 18), Text = "Disattiva la verifica automatica" };
			this.rbActivated.CheckedChanged += new EventHandler(rbActivated_CheckedChanged);
			this.Controls.AddRange(new Control[] { rbActivated, cmbEvery, rbDeactivate,
				new Label { Location = new Point(295, 14), Size = new Size(40, 16), Text = "ore" } });
			this.ClientSize = new Size(344, 112);
			this.Text = "Verifica aggiornamenti";
		}

		private void rbActivated_CheckedChanged(object sender, EventArgs e)
		{
			cmbEvery.Enabled = rbActivated.Checked;
		}

		/// <summary>
		/// La prossima verifica cade dopo l'intervallo scelto; disattivando cambia solo Activated.
		/// </summary>
		public override bool DoValidation()
		{
			_task.Activated = rbActivated.Checked;
			if (_task.Activated)
			{
				_task.CustomHours = cmbEvery.SelectedIndex + 1;
				_task.CustomMinute = 0;
				_task.Date = DateTime.Now.AddHours(_task.CustomHours);
			}
			return true;
		}

		public override Control FirstControl
		{
			get { return rbActivated.Checked ? rbActivated : rbDeactivate; }
		}
	}
}
