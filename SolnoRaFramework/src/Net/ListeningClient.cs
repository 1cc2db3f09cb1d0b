namespace SolnoRa.Net
{
	using System;
	using System.IO;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;

	/// <summary>
	/// One end of a TCP connection carrying DataStreams, each sent as two length-prefixed UTF-8
	/// strings (command, data), so large data arrives whole. A background thread reads them and
	/// hands them to the notifier.
	/// </summary>
	public class ListeningClient
	{
		private IClientNotifier _notifier;
		private TcpClient _client;
		private string _host;
		private int _port;
		private BinaryWriter _writer;
		private int _stopped;
		private string _id = Guid.NewGuid().ToString();
		private object _tag;

		/// <summary>
		/// Client side: Start connects to host:port.
		/// </summary>
		public ListeningClient(IClientNotifier notifier, string host, int port)
		{
			_notifier = notifier;
			_host = host;
			_port = port;
		}

		/// <summary>
		/// Server side: wraps an accepted connection.
		/// </summary>
		public ListeningClient(IClientNotifier notifier, TcpClient client)
		{
			_notifier = notifier;
			_client = client;
		}

		public string Id
		{
			get { return _id; }
		}

		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		public void Start()
		{
			if (_client == null)
				_client = new TcpClient(_host, _port);
			_writer = new BinaryWriter(new BufferedStream(_client.GetStream(), 65536), Encoding.UTF8);
			_notifier.Connected(this);
			Thread reader = new Thread(new ThreadStart(Read));
			reader.IsBackground = true;
			reader.Start();
		}

		/// <summary>
		/// Closes the connection and reports Disconnected (once, also when the connection fails).
		/// </summary>
		public void Stop()
		{
			if (Interlocked.Exchange(ref _stopped, 1) == 1)
				return;
			try
			{
				_client.Client.Shutdown(SocketShutdown.Both);
			}
			catch
			{
			}
			_client.Close();
			_notifier.Disconnected(this);
		}

		public void Send(DataStream data)
		{
			lock (_writer)
			{
				_writer.Write(data.Command);
				_writer.Write(data.Data);
				_writer.Flush();
			}
		}

		private void Read()
		{
			try
			{
				BinaryReader reader = new BinaryReader(new BufferedStream(_client.GetStream(), 65536), Encoding.UTF8);
				while (_stopped == 0)
				{
					DataStream data = new DataStream(reader.ReadString(), reader.ReadString());
					lock (_notifier.SyncObject())
					{
						try
						{
							_notifier.ReceivingData(this, data);
						}
						catch
						{
							_notifier.RejectingData(this, data);
						}
					}
				}
			}
			catch
			{
			}
			try
			{
				Stop();
			}
			catch
			{
			}
		}
	}
}
