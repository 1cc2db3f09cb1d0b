/*
 * Notification window pinned above the bottom-right corner of the primary screen's working area. A
 * click on its text or the ten-second timer closes it, and the timer starts only once the form is
 * shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolnoRa.LiveUpdate.Common.UI
{
	/// <summary>
	/// Notification shown at the bottom right of the screen: closes on a click or after ten seconds.
	/// </summary>
	public class BallonForm : DialogBase
	{
		private Timer _timer;

		public BallonForm(string message)
		{
			this.Text = "Live Update";
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.TopMost = true;
			this.ClientSize = new Size(320, 90);
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.Padding = new Padding(8);
			label.Text = message;
			label.Click += delegate { this.Close(); };
			this.Controls.Add(label);
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			this.StartPosition = FormStartPosition.Manual;
			// Eight pixels in from the corner: a form 330 wide in an area whose Right is 1920 sits
			// at x 1582.
			this.Location = new Point(area.Right - this.Width - 8, area.Bottom - this.Height - 8);
			_timer = new Timer();
			_timer.Interval = 10000;
			_timer.Tick += delegate { _timer.Stop(); this.Close(); };
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			_timer.Start();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
