/*
 * Covers two transports: the named IPC server with its client, and the TCP ListeningClient pair.
 * The IPC test installs a WinForms synchronization context, pumps messages itself and expects the
 * server's MessageReceived handler to run on the test thread; it then checks that the client sees
 * the disposed server within three seconds. The TCP tests wire two ListeningClient ends through a
 * loopback listener and record every notification in a queue that is read in order. They also
 * check that connecting to a port where nothing listens throws.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using SolnoRa.Common.IPC;
using SolnoRa.Net;
using Xunit;

namespace SolnoRa.LiveUpdate.Tests
{
	public class IpcNetTests
	{
		[Fact]
		public void IpcMessageReachesServerOnItsWinFormsThreadAndStopServiceStopsStandalone()
		{
			// A unique name keeps this server apart from any other on the machine.
			string name = "iptest" + Guid.NewGuid().ToString("N");
			SynchronizationContext previous = SynchronizationContext.Current;
			// The context is set before the server is created; the thread assert below expects
			// delivery through it, and the previous context is restored in finally.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			try
			{
				Server server = new Server(name);
				MessageCode? received = null;
				int thread = 0;
				server.MessageReceived += delegate(object s, MessageReceivedEventArgs e)
				{
					received = e.Message.Code;
					thread = Thread.CurrentThread.ManagedThreadId;
				};
				server.Initialize();
				SolnoRa.Common.IPC.Client client = new SolnoRa.Common.IPC.Client(name);
				Assert.True(client.ServerRunning);
				// The service controller's stop request must be the message the standalone server stops on.
				client.SendMessage(new SolnoRa.Common.IPC.Message(MessageCode.StopService));
				Stopwatch sw = Stopwatch.StartNew();
				// Delivery through the WinForms context needs pumped messages, so the loop calls
				// DoEvents for up to 10 seconds.
				while (received == null && sw.ElapsedMilliseconds < 10000)
				{
					Application.DoEvents();
					Thread.Sleep(20);
				}
				Assert.Equal(MessageCode.StopService, received);
				Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);

				server.Dispose();
				sw.Restart();
				Assert.False(client.ServerRunning);
				Assert.True(sw.ElapsedMilliseconds < 3000);
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		class Notifier : IClientNotifier
		{
			/// <summary>
			/// Notifications from the ListeningClient side land here as strings, and Next takes
			/// them in arrival order, failing after 10 seconds without one.
			/// </summary>
			private BlockingCollection<string> _events = new BlockingCollection<string>();
			private object _sync = new object();

			public object SyncObject() { return _sync; }
			public void ReceivingData(ListeningClient client, DataStream data) { _events.Add(data.Command + "|" + data.Data); }
			public void RejectingData(ListeningClient client, DataStream data) { _events.Add("rejected"); }
			public void Connected(ListeningClient client) { _events.Add("connected"); }
			public void Disconnected(ListeningClient client) { _events.Add("disconnected"); }

			public string Next()
			{
				string e;
				Assert.True(_events.TryTake(out e, 10000), "no event");
				return e;
			}
		}

		[Fact]
		public void LargeDataStreamCrossesBothWaysAndStopDisconnectsOtherSide()
		{
			// Port 0 lets the system pick a free port. The listener is needed for the single
			// accept only and is stopped after it, which leaves the accepted connection open.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Notifier serverSide = new Notifier(), clientSide = new Notifier();
			ListeningClient client = new ListeningClient(clientSide, "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
			client.Start();
			ListeningClient server = new ListeningClient(serverSide, listener.AcceptTcpClient());
			server.Start();
			listener.Stop();
			Assert.Equal("connected", clientSide.Next());
			Assert.Equal("connected", serverSide.Next());

			// A body of 1,048,576 non-ASCII characters inside tags, so each stream has to be
			// reassembled exactly across many reads. The server's reply adds "!" to tell the two
			// directions apart.
			string big = "<state>" + new string('è', 1024 * 1024) + "</state>";
			client.Send(new DataStream("get::serverstate", big));
			server.Send(new DataStream("get::serverstate", big + "!"));
			Assert.Equal("get::serverstate|" + big, serverSide.Next());
			Assert.Equal("get::serverstate|" + big + "!", clientSide.Next());

			// Stopping one end must be reported as a disconnection on both sides.
			client.Stop();
			Assert.Equal("disconnected", clientSide.Next());
			Assert.Equal("disconnected", serverSide.Next());
		}

		[Fact]
		public void ClientStartThrowsWhenNobodyListens()
		{
			// Binding to port 0 reveals a free port; releasing it leaves nothing listening there
			// when Start connects.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Assert.ThrowsAny<SocketException>(() => new ListeningClient(new Notifier(), "127.0.0.1", port).Start());
		}
	}
}
