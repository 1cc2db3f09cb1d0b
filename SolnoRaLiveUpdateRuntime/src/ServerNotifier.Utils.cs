/*
 * Converts command payloads between XML text and objects with XmlSerializer, and builds the
 * ServerState snapshot sent to clients. Deserialization returns null and serialization returns an
 * empty string on failure, and callers rely on these instead of exceptions.
 */
namespace SolnoRa.LiveUpdate.Runtime
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Xml.Serialization;
	using SolnoRa.Common;
	using SolnoRa.Common.Utils;
	using SolnoRa.LiveUpdate.Common;

	internal partial class ServerNotifier
	{
		/// <summary>
		/// Convert XML to an object of the given type
		/// </summary>
		public object ObjectFromStream(Type type, string data)
		{
			object obj = null;

			try
			{
				XmlSerializer xs = new XmlSerializer(type);

				using (MemoryStream stream = new MemoryStream())
				{
					// The text is written into a memory stream as UTF-8 and read back, so
					// XmlReader can parse it from a stream.
					StreamWriter sw = new StreamWriter(stream, Encoding.UTF8);

					sw.Write(data);
					sw.Flush();

					stream.Seek(0, SeekOrigin.Begin);
					
					StreamReader sr = new StreamReader(stream, Encoding.UTF8);

					XmlReaderSettings xrs = new XmlReaderSettings();
					// DTDs are prohibited and no resolver is set, so a payload cannot pull in a
					// DTD or any external resource.
					xrs.DtdProcessing = DtdProcessing.Prohibit;
					xrs.XmlResolver = null;

					using (XmlReader xr = XmlReader.Create(sr, xrs))
					{
						obj = xs.Deserialize(xr);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure, including XML that does not match the type, gives null.
				Debug.WriteLine(e.Message);
			}

			return obj;
		}

		/// <summary>
		/// Convert item to XML
		/// </summary>
		/// <param name="item">item to convert</param>
		/// <returns>data in xml format</returns>
		public string ObjectToString(object item)
		{
			string returnData = string.Empty;

			// GetType is called outside the try, so a null item throws instead of giving an empty
			// string.
			Type type = item.GetType();

			try
			{
				XmlSerializer xmls = new XmlSerializer(type);

				using(MemoryStream memoryStream = new MemoryStream())
				{
					xmls.Serialize(memoryStream, item);

					memoryStream.Seek(0, SeekOrigin.Begin);

					using(StreamReader sr = new StreamReader(memoryStream, Encoding.UTF8))
					{
						returnData = sr.ReadToEnd();
					}
				}
			}
			catch
			{
			}

			return returnData;
		}

		public ServerState CreateServerState()
		{
			ServerState serverState = new ServerState();

			// Each part is filled in its own try, so one failing source leaves only that field at
			// its default.
			try
			{
				serverState.IsConnected = _server.LiveUpdateManager.ResourceFinder.IsConnected;
			}
			catch{}

			try
			{
				Misc.WriteDebug("LiveUpdateServer.CreateServerState", "Writing received " + _server.LiveUpdateManager.Status.Resources.Count.ToString() + " status resources");
				serverState.AvailableResources = _server.LiveUpdateManager.Status.Resources.Clone();
			}
			catch{}

			try
			{
				// Settings and Tasks are assigned by reference, while the resource lists are
				// cloned.
				serverState.Settings = _server.LiveUpdateManager.Settings;
			}
			catch{}

			try
			{
				serverState.StorageResources = _server.LiveUpdateManager.Storage.Resources.Clone();
			}
			catch{}

			try
			{
				serverState.Tasks = _server.LiveUpdateManager.Scheduler.SystemTasks;
			}
			catch{}
			
			try
			{
				serverState.InstallableResources = _server.LiveUpdateManager.InstallableResources.Clone();
			}
			catch{}

			try
			{
				serverState.InstalledResources = _server.LiveUpdateManager.InstalledResources.Clone();
			}
			catch{}

			return serverState;
		}
	}
}
