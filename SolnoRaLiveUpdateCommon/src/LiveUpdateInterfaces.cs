/*
 * Declares callbacks that pass a plain message string, and a manager contract that exposes its
 * Scheduler.
 */
using System.Windows.Forms;

namespace SolnoRa.LiveUpdate.Common
{
	public delegate void PanelMessageEventHandler(object sender, string message);
	public delegate void PanelErrorEventHandler(object sender, string message);

	public interface ILiveUpdateManager
	{		
		SolnoRa.Runtime.Services.Schedulation.Scheduler Scheduler
		{
			get;
		}
	}
}
