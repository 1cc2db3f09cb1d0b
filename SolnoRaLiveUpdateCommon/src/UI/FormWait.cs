using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolnoRa.LiveUpdate.Common.UI
{
	/// <summary>
	/// Shows what is being waited for until whoever waits closes it (or the user does).
	/// </summary>
	public class FormWait : DialogBase
	{
		private Label _lblDescription;

		public FormWait()
		{
			this.Text = "Attendere prego...";
			this.ClientSize = new Size(360, 80);
			_lblDescription = new Label();
			_lblDescription.Location = new Point(12, 12);
			_lblDescription.Size = new Size(336, 30);
			ProgressBar progress = new ProgressBar();
			progress.Style = ProgressBarStyle.Marquee;
			progress.Location = new Point(12, 50);
			progress.Size = new Size(336, 16);
			this.Controls.Add(_lblDescription);
			this.Controls.Add(progress);
		}

		public string Description
		{
			get { return _lblDescription.Text; }
			set { _lblDescription.Text = value; }
		}

		/// <summary>
		/// What the form waits for (the Id of a task or resource, or a keyword): the event that
		/// ends it closes the form.
		/// </summary>
		public string Motivation { get; set; }
	}
}
