namespace SolnoRa.Common.IPC
{
	using System;
	using System.IO.Pipes;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>
	/// Named pipe server: raises MessageReceived for each Message a Client of the same name sends,
	/// on the creating thread when that thread has a WinForms synchronization context.
	/// </summary>
	public class Server : IDisposable
	{
		public delegate void MessageReceivedEventHandler(object sender, MessageReceivedEventArgs e);

		public event MessageReceivedEventHandler MessageReceived;

		private string _name;
		private SynchronizationContext _context;
		private NamedPipeServerStream _pipe;
		private volatile bool _running;

		public Server(string name)
		{
			_name = name;
			_context = SynchronizationContext.Current as WindowsFormsSynchronizationContext;
		}

		public void Initialize()
		{
			_pipe = new NamedPipeServerStream(_name, PipeDirection.In, 1);
			_running = true;
			Thread thread = new Thread(new ThreadStart(Listen));
			thread.IsBackground = true;
			thread.Start();
		}

		private void Listen()
		{
			while (_running)
			{
				try
				{
					_pipe.WaitForConnection();
					// A connection that sends nothing is a Client.ServerRunning probe.
					int code = _pipe.ReadByte();
					_pipe.Disconnect();
					if (code >= 0 && _running)
					{
						MessageReceivedEventArgs e = new MessageReceivedEventArgs(new Message((MessageCode)code));
						if (_context != null)
							_context.Post(new SendOrPostCallback(OnMessageReceived), e);
						else
							OnMessageReceived(e);
					}
				}
				catch
				{
				}
			}
		}

		private void OnMessageReceived(object e)
		{
			MessageReceivedEventHandler handler = MessageReceived;
			if (handler != null)
				handler(this, (MessageReceivedEventArgs)e);
		}

		public void Dispose()
		{
			_running = false;
			if (_pipe != null)
				_pipe.Dispose();
		}
	}
}
