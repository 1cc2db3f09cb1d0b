using System.IO;
using System.Reflection;
using SolnoRa.LiveUpdate.Runtime;
using SolnoRa.LiveUpdate.UI;

namespace SolnoRa.LiveUpdate
{
	/// <summary>
	/// Ambiente di installazione di Live Update: cartella del server, edizione del prodotto e
	/// avvio del server.
	/// </summary>
	public class LiveUpdateEnvironment
	{
		public enum LUVersion
		{
			Base,
			EnterpriseEdition
		}

		private static LiveUpdateEnvironment _istance = new LiveUpdateEnvironment();

		public static LiveUpdateEnvironment Istance
		{
			get { return _istance; }
		}

		/// <summary>
		/// Cartella di GarteviaLiveUpdate.exe: la stessa di questa libreria.
		/// </summary>
		public string ServerFolder
		{
			get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
		}

		public LUVersion ProductVersion
		{
			get { return LUVersion.Base; }
		}

		/// <summary>
		/// Avvia il server locale come fa il controller del pannello di controllo.
		/// </summary>
		public void StartService()
		{
			LiveUpdateServerRunningType type = LiveUpdateServerRunningType.RunAsService;
			if (ProductVersion == LUVersion.Base)
				type = LiveUpdateServerRunningType.RunAsStandAlone;

			using (LiveUpdateServiceController controller = new LiveUpdateServiceController(type))
			{
				controller.MachineName = ".";
				controller.StartAndWait();
			}
		}
	}
}
