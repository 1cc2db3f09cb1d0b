using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolnoRa.LiveUpdate.Common.UI
{
	/// <summary>
	/// Base of the main windows of Live Update.
	/// </summary>
	public class LiveUpdateFormBase : Form
	{
		public LiveUpdateFormBase()
		{
			this.Font = new Font("Tahoma", 8.25F);
			this.StartPosition = FormStartPosition.CenterScreen;
		}
	}
}
