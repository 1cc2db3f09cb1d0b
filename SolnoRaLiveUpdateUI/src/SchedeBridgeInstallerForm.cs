/*
 * Edits a scheduled task for automatic installation of updates: the constructor copies the task's
 * activation, mode and date into two radio buttons and two combo boxes, and DoValidation writes
 * the user's choices back into the same task. The combo items must exist before RedrawTask selects
 * indices in them, so the public constructor chains to the private one, which builds and fills the
 * controls. EnableDisableItem keeps the day and hour pickers in step with the radio buttons.
 * WndProc makes the whole form draggable.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Resources;
using System.Security.Principal;
using SolnoRa.LiveUpdate.Runtime;
using SolnoRa.LiveUpdate.Common.UI;
using SolnoRa.Runtime.Services.Schedulation;
namespace SolnoRa.LiveUpdate.UI
{
	public class SchedeBridgeInstallerForm : LiveUpdateDialogBase
	{
		private	System.ComponentModel.IContainer	components;

		LiveUpdateApplication	_application;

		private Stimulsoft.Controls.StiTabControl stiTabControl1;
		private Stimulsoft.Controls.StiTabPage stiTabPage1;
		private Stimulsoft.Controls.StiPanel stiPanel1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private Stimulsoft.Controls.StiRadioButton rbDeactivate;
		private Stimulsoft.Controls.StiComboBox cmbHour;
		private System.Windows.Forms.Label label2;
		private Stimulsoft.Controls.StiComboBox cmbWhen;
		private System.Windows.Forms.Label label1;
		private Stimulsoft.Controls.StiRadioButton rbActivated;

		/// <summary>
		/// RedrawTask reads this task and DoValidation sets its Mode, Date and Activated;
		/// RedrawTask dereferences it without a null check, so a null task throws during
		/// construction.
		/// </summary>
		SolnoRa.Runtime.Services.Schedulation.Task	_task;

		SchedeBridgeInstallerForm()
		{
			InitializeComponent();
			InitializeComboBox();
		}

		/// <summary>
		/// Runs after the private constructor, so the combo boxes are already filled when
		/// RedrawTask selects their indices.
		/// </summary>
		public SchedeBridgeInstallerForm( LiveUpdateApplication application, SolnoRa.Runtime.Services.Schedulation.Task task ) : this()
		{
			_application = application;
			_task		 = task;
			RedrawTask();
		}

		/// <summary>
		/// Releases the designer's component container before the base dialog disposes the form and
		/// its controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// rbActivated starts checked here, so until RedrawTask runs, the schedule pickers are
		/// shown as enabled.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SchedeBridgeInstallerForm));
			this.rbActivated = new Stimulsoft.Controls.StiRadioButton();
			this.stiTabControl1 = new Stimulsoft.Controls.StiTabControl();
			this.stiTabPage1 = new Stimulsoft.Controls.StiTabPage();
			this.stiPanel1 = new Stimulsoft.Controls.StiPanel();
			this.rbDeactivate = new Stimulsoft.Controls.StiRadioButton();
			this.cmbHour = new Stimulsoft.Controls.StiComboBox();
			this.cmbWhen = new Stimulsoft.Controls.StiComboBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.stiTabControl1.SuspendLayout();
			this.stiTabPage1.SuspendLayout();
			this.stiPanel1.SuspendLayout();
			this.SuspendLayout();
			this.rbActivated.BackColor = System.Drawing.SystemColors.Control;
			this.rbActivated.Checked = true;
			this.rbActivated.Flat = true;
			this.rbActivated.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rbActivated.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbActivated.Image = null;
			this.rbActivated.Location = new System.Drawing.Point(52, 52);
			this.rbActivated.Name = "rbActivated";
			this.rbActivated.Size = new System.Drawing.Size(208, 17);
			this.rbActivated.TabIndex = 511;
			this.rbActivated.TabStop = true;
			this.rbActivated.Text = "Automatico";
			this.rbActivated.CheckedChanged += new System.EventHandler(this.rbActivated_CheckedChanged);
			this.stiTabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.stiTabControl1.Controls.Add(this.stiTabPage1);
			this.stiTabControl1.Location = new System.Drawing.Point(8, 7);
			this.stiTabControl1.Name = "stiTabControl1";
			this.stiTabControl1.Size = new System.Drawing.Size(462, 340);
			this.stiTabControl1.TabIndex = 513;
			this.stiTabPage1.Controls.Add(this.stiPanel1);
			this.stiTabPage1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.stiTabPage1.Location = new System.Drawing.Point(0, 22);
			this.stiTabPage1.Name = "stiTabPage1";
			this.stiTabPage1.Size = new System.Drawing.Size(462, 318);
			this.stiTabPage1.TabIndex = 0;
			this.stiTabPage1.TitleContextMenu = null;
			this.stiTabPage1.Text = "Installazione aggiornamenti eBridge";
			this.stiTabPage1.Visible = false;
			this.stiPanel1.BorderStyle = Stimulsoft.Controls.StiBorderStyle.Flat;
			this.stiPanel1.Controls.Add(this.pictureBox2);
			this.stiPanel1.Controls.Add(this.pictureBox1);
			this.stiPanel1.Controls.Add(this.label4);
			this.stiPanel1.Controls.Add(this.label3);
			this.stiPanel1.Controls.Add(this.rbDeactivate);
			this.stiPanel1.Controls.Add(this.cmbHour);
			this.stiPanel1.Controls.Add(this.label2);
			this.stiPanel1.Controls.Add(this.cmbWhen);
			this.stiPanel1.Controls.Add(this.label1);
			this.stiPanel1.Controls.Add(this.rbActivated);
			this.stiPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.stiPanel1.Location = new System.Drawing.Point(4, 4);
			this.stiPanel1.Name = "stiPanel1";
			this.stiPanel1.Size = new System.Drawing.Size(454, 310);
			this.stiPanel1.TabIndex = 0;
			this.rbDeactivate.BackColor = System.Drawing.SystemColors.Control;
			this.rbDeactivate.Flat = true;
			this.rbDeactivate.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rbDeactivate.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbDeactivate.Image = null;
			this.rbDeactivate.Location = new System.Drawing.Point(50, 170);
			this.rbDeactivate.Name = "rbDeactivate";
			this.rbDeactivate.Size = new System.Drawing.Size(234, 15);
			this.rbDeactivate.TabIndex = 516;
			this.rbDeactivate.TabStop = true;
			this.rbDeactivate.Text = "Disattiva installazione automatica";
			this.rbDeactivate.CheckedChanged += new System.EventHandler(this.rbDeactivate_CheckedChanged);
			this.cmbHour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbHour.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cmbHour.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cmbHour.Location = new System.Drawing.Point(294, 120);
			this.cmbHour.Name = "cmbHour";
			this.cmbHour.Size = new System.Drawing.Size(86, 22);
			this.cmbHour.TabIndex = 515;
			this.cmbWhen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbWhen.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cmbWhen.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cmbWhen.Location = new System.Drawing.Point(114, 120);
			this.cmbWhen.Name = "cmbWhen";
			this.cmbWhen.Size = new System.Drawing.Size(140, 22);
			this.cmbWhen.TabIndex = 513;
			this.pictureBox2.BackColor = System.Drawing.SystemColors.Control;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(78, 196);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(28, 39);
			this.pictureBox2.TabIndex = 520;
			this.pictureBox2.TabStop = false;
			this.pictureBox1.BackColor = System.Drawing.SystemColors.Control;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(78, 74);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(28, 39);
			this.pictureBox1.TabIndex = 519;
			this.pictureBox1.TabStop = false;
			this.label4.BackColor = System.Drawing.SystemColors.Control;
			this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label4.Location = new System.Drawing.Point(114, 240);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(304, 15);
			this.label4.TabIndex = 518;
			this.label4.Text = "Sarà necessario installare gli aggiornamenti manualmente.";
			this.label3.BackColor = System.Drawing.SystemColors.Control;
			this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label3.Location = new System.Drawing.Point(114, 198);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(306, 34);
			this.label3.TabIndex = 517;
			this.label3.Text = "Non verranno installati gli aggiornamenti relativi al prodotto eBridge.";
			this.label1.BackColor = System.Drawing.SystemColors.Control;
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Location = new System.Drawing.Point(112, 78);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(282, 33);
			this.label1.TabIndex = 512;
			this.label1.Text = "Installa automaticamente gli aggiornamenti dopo averli scaricati.";
			this.label2.BackColor = System.Drawing.SystemColors.Control;
			this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label2.Location = new System.Drawing.Point(262, 124);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(26, 14);
			this.label2.TabIndex = 514;
			this.label2.Text = "alle";
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(478, 389);
			this.Controls.Add(this.stiTabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "SchedeBridgeInstallerForm";
			this.Text = "Operazioni pianificate";
			this.Load += new System.EventHandler(this.SchedeBridgeInstallerForm_Load);
			this.Controls.SetChildIndex(this.stiTabControl1, 0);
			this.stiTabControl1.ResumeLayout(false);
			this.stiTabPage1.ResumeLayout(false);
			this.stiPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The order of cmbWhen items is a contract: index 0 means daily, 1..7 map
		/// Sunday..Saturday, and RedrawTask, GetComboDay and DoValidation all rely on it.
		/// </summary>
		private void InitializeComboBox()
		{
			cmbWhen.Items.Clear();
			cmbWhen.Items.Add( "Tutti i giorni" );
			cmbWhen.Items.Add( "ogni domenica" );
			cmbWhen.Items.Add( "ogni lunedì" );
			cmbWhen.Items.Add( "ogni martedì" );
			cmbWhen.Items.Add( "ogni mercoledì" );
			cmbWhen.Items.Add( "ogni giovedì" );
			cmbWhen.Items.Add( "ogni venerdì" );
			cmbWhen.Items.Add( "ogni sabato" );
									
			cmbHour.Items.Clear();
			// Hour item index equals the hour, so SelectedIndex is used directly as the hour value
			// (index 10 shows "10.00").
			for( int k = 0; k < 24; k++ )
			{
				cmbHour.Items.Add( k.ToString( "00") + ".00" );				
			}

			cmbWhen.SelectedIndex = 0;
			cmbHour.SelectedIndex = 10;
		}

		protected override void WndProc(ref Message m)
		{
			// Turns a left click anywhere on the form into a non-client click on the caption, so
			// the window can be dragged from any point.
			if( m.Msg == 0x0201 )
			{
				m.Msg = 0x00A1;
				m.WParam = new IntPtr(2);				
				base.WndProc(ref m);
			}
			else
			{
				base.WndProc(ref m);
			}		
		}

		private void RedrawTask()
		{
			// Resets to daily first so a daily task, or a mode not handled below, keeps index 0.
			cmbWhen.SelectedIndex = 0;

			// With no assigned date the hour falls back to 10.
			if( _task.DateAssigned == true )
				cmbHour.SelectedIndex = _task.Date.Hour;
			else
				cmbHour.SelectedIndex = 10;
		
			// Modes other than weekly and daily are not matched, so they keep the daily index set
			// above.
			switch( _task.Mode )
			{
				case TaskStartModes.weekly:
					// A weekly task without a date shows Sunday.
					if( _task.DateAssigned == true )
					{
						// Each weekday maps to its DayOfWeek value plus one; for example,
						// Wednesday (3) selects index 4, "ogni mercoledì".
						switch( _task.Date.DayOfWeek )
						{
							case DayOfWeek.Sunday :
								cmbWhen.SelectedIndex = 1;
								break;
							case DayOfWeek.Monday :
								cmbWhen.SelectedIndex = 2;
								break;
							case DayOfWeek.Tuesday :
								cmbWhen.SelectedIndex = 3;
								break;
							case DayOfWeek.Wednesday :
								cmbWhen.SelectedIndex = 4;
								break;
							case DayOfWeek.Thursday :
								cmbWhen.SelectedIndex = 5;
								break;
							case DayOfWeek.Friday :
								cmbWhen.SelectedIndex = 6;
								break;
							case DayOfWeek.Saturday :
								cmbWhen.SelectedIndex = 7;
								break;
						}
					}
					else
						cmbWhen.SelectedIndex = 1;

					break;
				case TaskStartModes.daily:
					break;

			}

			// Both buttons are set explicitly rather than relying on the radio group to clear the
			// other one.
			if( _task.Activated == true )
			{
				rbActivated.Checked = true;
				rbDeactivate.Checked = false;
			}
			else
			{
				rbActivated.Checked = false;
				rbDeactivate.Checked = true;
			}
			
			// Called directly because CheckedChanged does not fire when the value stays the same;
			// for an active task, rbActivated is already checked from the designer.
			EnableDisableItem();
		}

		/// <summary>
		/// Index 0 (daily) or no selection falls through to Saturday; only call this for indices
		/// 1..7.
		/// </summary>
		private DayOfWeek GetComboDay()
		{
			DayOfWeek day = DayOfWeek.Saturday;

			switch( cmbWhen.SelectedIndex )
			{
				case 1 : day = DayOfWeek.Sunday;
					break;
				case 2 : day = DayOfWeek.Monday;
					break;
				case 3 : day = DayOfWeek.Tuesday;
					break;
				case 4 : day = DayOfWeek.Wednesday;
					break;
				case 5 : day = DayOfWeek.Thursday;
					break;
				case 6 : day = DayOfWeek.Friday;
					break;
				case 7 : day = DayOfWeek.Saturday;
					break;
			}
			return day;
		}

		/// <summary>
		/// Copies the on-screen choices into the task and computes the next run date from the
		/// current clock.
		/// </summary>
		public override bool DoValidation()
		{		
			DateTime actualTime;
			DateTime dt;
			DayOfWeek day;
			// When neither button is checked, the task is left unchanged.
			if( rbActivated.Checked == true )
			{
				_task.Activated = true;
				switch( cmbWhen.SelectedIndex )
				{
					case 0 : 
						actualTime = DateTime.Now;
						// Today at the chosen hour; if that moment has already passed, the first
						// run moves to tomorrow. At 14:30 with 10.00 chosen, the date becomes
						// tomorrow 10:00.
						dt = new DateTime( actualTime.Year, actualTime.Month, actualTime.Day, cmbHour.SelectedIndex, 0, 0 );			
						if( DateTime.Compare( actualTime, dt ) > 0 ) dt = dt.AddDays( 1 );
						_task.Mode = TaskStartModes.daily;
						_task.Date = dt;
						break;
					case 1 :	//Domenica	
					case 2 :	//Lunedì
					case 3 :	//Martedi
					case 4 :	//Mercoledì
					case 5 :	//Giovedì
					case 6 :	//Venerdì
					case 7 :	//Sabato
						// Steps forward from today to the first matching weekday (today counts),
						// then sets the chosen hour; if that is already past, the run goes a week
						// later. On a Monday at 14:30 with Monday 10.00 chosen, it becomes next
						// Monday 10:00.
						actualTime = DateTime.Now;
						// The loop runs at most six times, since a matching weekday falls within
						// seven days; dt keeps the current time of day until it is rebuilt at the
						// chosen hour.
						dt = DateTime.Now;
						day = GetComboDay();
						while( dt.DayOfWeek != day ) dt = dt.AddDays( 1 );						
						actualTime = DateTime.Now;
						dt = new DateTime( dt.Year, dt.Month, dt.Day, cmbHour.SelectedIndex, 0, 0 );			
						// Adding seven days keeps the same weekday and hour, so the schedule stays
						// on the chosen day.
						if( DateTime.Compare( actualTime, dt ) > 0 ) dt = dt.AddDays( 7 );
						_task.Mode = TaskStartModes.weekly;
						_task.Date = dt;
						break;
				}
			}

			// When deactivated only Activated changes, so the stored mode and date are kept for
			// the next time the task is turned on.
			if( rbDeactivate.Checked == true )
				_task.Activated = false;
		
			// Always accepts the input; every combination of selections is valid.
			return true;
		}

		/// <summary>
		/// Returns the checked radio button, so focus starts on the option that is currently
		/// chosen.
		/// </summary>
		public override Control FirstControl {
			get{
				if( rbActivated.Checked == true )
					return rbActivated;
				return rbDeactivate;
			}
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
		
		}

		/// <summary>
		/// Schedule pickers are usable only while automatic installation is on; called from both
		/// radio buttons so the state follows either change.
		/// </summary>
		private void EnableDisableItem()
		{
			// Both pickers are tied to rbActivated alone, so they are disabled whenever it is
			// unchecked.
			cmbWhen.Enabled = rbActivated.Checked;
			cmbHour.Enabled = rbActivated.Checked;
		}

		private void rbDeactivate_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableDisableItem();
		}

		private void rbNoInstall_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableDisableItem();
		}

		private void rbActivated_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableDisableItem();
		}

		private void SchedeBridgeInstallerForm_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
