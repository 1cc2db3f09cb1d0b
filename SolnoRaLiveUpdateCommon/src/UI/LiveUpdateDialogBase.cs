using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolnoRa.LiveUpdate.Common.UI
{
	/// <summary>
	/// Dialog with OK and Annulla: OK closes it only when DoValidation accepts the input.
	/// </summary>
	public class LiveUpdateDialogBase : DialogBase
	{
		private Button _cmdOk;
		private Button _cmdCancel;

		public LiveUpdateDialogBase()
		{
			_cmdOk = new Button();
			_cmdOk.Text = "OK";
			_cmdOk.Click += new EventHandler(this.cmdOk_Click);
			_cmdCancel = new Button();
			_cmdCancel.Text = "Annulla";
			_cmdCancel.DialogResult = DialogResult.Cancel;
			foreach (Button button in new Button[] { _cmdCancel, _cmdOk })
			{
				button.BackColor = SystemColors.Control;
				button.Size = new Size(75, 23);
				this.Controls.Add(button);
			}
			this.AcceptButton = _cmdOk;
			this.CancelButton = _cmdCancel;
		}

		/// <summary>
		/// Checks and applies the input; false keeps the dialog open.
		/// </summary>
		public virtual bool DoValidation()
		{
			return true;
		}

		/// <summary>
		/// The control that has the focus when the dialog opens.
		/// </summary>
		public virtual Control FirstControl
		{
			get { return null; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Laid in the bottom right corner of the size the derived dialog gave, where they stay
			// as the dialog is sized.
			_cmdCancel.Location = new Point(this.ClientSize.Width - _cmdCancel.Width - 8, this.ClientSize.Height - _cmdCancel.Height - 8);
			_cmdOk.Location = new Point(_cmdCancel.Left - _cmdOk.Width - 8, _cmdCancel.Top);
			_cmdCancel.Anchor = _cmdOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		}

		protected override void OnShown(EventArgs e)
		{
			if (this.FirstControl != null) this.FirstControl.Focus();
			base.OnShown(e);
		}

		private void cmdOk_Click(object sender, EventArgs e)
		{
			if (DoValidation()) this.DialogResult = DialogResult.OK;
		}
	}
}
