using System;
using System.Windows.Forms;

namespace SolnoRa.LiveUpdate.Common.UI
{
	public delegate void StartHandler(object sender, EventArgs e);

	/// <summary>
	/// Wait form that runs its work (OnStart, with the form as sender) once shown, then closes.
	/// </summary>
	public class AsyncFormWait : FormWait
	{
		public event StartHandler OnStart;

		public AsyncFormWait()
		{
			this.ControlBox = false;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			this.Refresh();
			if (OnStart != null) OnStart(this, EventArgs.Empty);
			this.Close();
		}
	}
}
