using SolnoRa.Common.Utils;

namespace SolnoRa.LiveUpdate.UI
{
	/// <summary>
	/// Server e porta a cui si connette il pannello di controllo (server.config).
	/// </summary>
	public class ServerInformation
	{
		private string _server = "localhost";
		private int _port = 8765;
		private string _path;

		public string Server
		{
			get { return _server; }
			set { _server = value; }
		}

		public int Port
		{
			get { return _port; }
			set { _port = value; }
		}

		/// <summary>
		/// Legge il file indicato; se non esiste restituisce i valori predefiniti.
		/// </summary>
		public static ServerInformation Read(string path)
		{
			ServerInformation info = Misc.ReadXml(typeof(ServerInformation), path) as ServerInformation ?? new ServerInformation();
			info._path = path;
			return info;
		}

		/// <summary>
		/// Scrive le impostazioni nel file da cui sono state lette.
		/// </summary>
		public void Write()
		{
			Misc.WriteXml(this, _path);
		}
	}
}
