namespace SolnoRa.Net
{
	/// <summary>
	/// Receives what happens on a ListeningClient: its connection, each DataStream it reads
	/// (under the lock of SyncObject) and its disconnection.
	/// </summary>
	public interface IClientNotifier
	{
		object SyncObject();

		void ReceivingData(ListeningClient client, DataStream data);

		void RejectingData(ListeningClient client, DataStream data);

		void Connected(ListeningClient client);

		void Disconnected(ListeningClient client);
	}

	/// <summary>
	/// One command with its data (XML text) sent over a ListeningClient.
	/// </summary>
	public class DataStream
	{
		private string _command;
		private string _data;

		public DataStream(string command, string data)
		{
			_command = command;
			_data = data;
		}

		public string Command
		{
			get { return _command; }
		}

		public string Data
		{
			get { return _data; }
		}
	}
}
