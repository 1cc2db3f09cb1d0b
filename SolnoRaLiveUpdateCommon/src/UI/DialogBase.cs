using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolnoRa.LiveUpdate.Common.UI
{
	/// <summary>
	/// Base of the dialogs of Live Update.
	/// </summary>
	public class DialogBase : Form
	{
		private volatile bool _closing;

		public DialogBase()
		{
			this.Font = new Font("Tahoma", 8.25F);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// True unless the dialog was closed by accepting it.
		/// </summary>
		public bool Canceled
		{
			get { return this.DialogResult != DialogResult.OK; }
		}

		/// <summary>
		/// Closes the dialog from any thread; a dialog not shown yet closes as soon as it is shown.
		/// </summary>
		public new void Close()
		{
			_closing = true;
			if (!this.IsHandleCreated) return;
			if (this.InvokeRequired)
				this.BeginInvoke(new MethodInvoker(End));
			else
				End();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (_closing) End();
		}

		/// <summary>
		/// A modal dialog ends by its result: Mono ignores Close for it while another modal form is active.
		/// </summary>
		private void End()
		{
			if (!this.Modal) base.Close();
			else if (this.DialogResult == DialogResult.None) this.DialogResult = DialogResult.Cancel;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_closing = false;
			base.OnFormClosed(e);
		}
	}
}
