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
				this.BeginInvoke(new MethodInvoker(base.Close));
			else
				base.Close();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (_closing) base.Close();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_closing = false;
			base.OnFormClosed(e);
		}
	}
}
