namespace SolnoRa.Common.IPC
{
	using System;
	using System.IO.Pipes;

	/// <summary>
	/// Talks to the Server of the same name on this machine.
	/// </summary>
	public class Client
	{
		private const int CONNECT_TIMEOUT = 500;

		private string _name;

		public Client(string name)
		{
			_name = name;
		}

		/// <summary>
		/// True when a Server of this name accepts a connection within a short timeout.
		/// </summary>
		public bool ServerRunning
		{
			get
			{
				try
				{
					using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", _name, PipeDirection.Out))
						pipe.Connect(CONNECT_TIMEOUT);
					return true;
				}
				catch
				{
					return false;
				}
			}
		}

		public void SendMessage(Message message)
		{
			using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", _name, PipeDirection.Out))
			{
				pipe.Connect(CONNECT_TIMEOUT);
				pipe.WriteByte((byte)message.Code);
				pipe.Flush();
			}
		}
	}
}
