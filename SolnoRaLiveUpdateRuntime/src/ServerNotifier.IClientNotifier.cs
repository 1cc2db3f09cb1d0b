/*
 * Handles the calls a ListeningClient makes to join or leave the server's client collection, and
 * sends data to one client or to every authenticated one.
 */
namespace SolnoRa.LiveUpdate.Runtime
{
	using System;

	using SolnoRa.Common;
	using SolnoRa.Common.Utils;
	using SolnoRa.Net;

	internal partial class ServerNotifier 
	{
		public void Connected(ListeningClient client)
		{
			_server.Clients.Add(client);
		}

		public void Disconnected(ListeningClient client)
		{
			// Removal is by the client's Id.
			_server.Clients.Remove(client.Id);
		}

		public void Send(ListeningClient client, DataStream data)
		{
			try
			{
				Misc.WriteDebug("LiveUpdateServer.Send", "Sending data " + data.Command);
				client.Send(data);
			}
			catch(Exception ex)
			{
				// Send errors are logged and swallowed, so one broken client does not stop a
				// broadcast.
				Misc.WriteDebug("LiveUpdateServer.Send", "Error sending data " + ex.Message);
			}

			Misc.WriteDebug("LiveUpdateServer.Send", "Terminate");
		}

		public void BroadCastingSend(DataStream data)
		{
			for (int i = 0; i < _server.Clients.Count; i++)
			{
				if (_server.Clients[i] != null)
				{
					// Clients that have not sent set::clientinfo have no Tag and are skipped.
					if (_server.Clients[i].Tag != null)
						Send(_server.Clients[i], data);
				}
			}
		}

	}
}
