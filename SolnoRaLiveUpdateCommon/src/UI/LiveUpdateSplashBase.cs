using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolnoRa.LiveUpdate.Common.UI
{
	/// <summary>
	/// Splash-style dialog (dark background, light text) with OK and Annulla like LiveUpdateDialogBase.
	/// </summary>
	public class LiveUpdateSplashBase : LiveUpdateDialogBase
	{
		public LiveUpdateSplashBase()
		{
			this.BackColor = Color.FromArgb(64, 80, 104);
			this.StartPosition = FormStartPosition.CenterScreen;
		}
	}
}
