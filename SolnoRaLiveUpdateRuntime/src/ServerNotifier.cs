namespace SolnoRa.LiveUpdate.Runtime
{
	using System;

	using System.Xml.Serialization;

	using SolnoRa.Common;
	using SolnoRa.Common.Utils;
	using SolnoRa.Net;
	using SolnoRa.LiveUpdate.Common;

	internal partial class ServerNotifier : IClientNotifier
	{
		/// <summary>
		/// Compare Common Language Runtime friendly versions
		/// </summary>
		/// <param name="v1">Version (x.x.x.x) 1</param>
		/// <param name="v2">Version (x.x.x.x) 2</param>
		/// <returns>-1 older / 0 equal / +1 newer</returns>
		private int CompareVersion(string v1, string v2)
		{
			// Null or unparseable strings fall back to 1.0.0. For example, "abc" compared with
			// "1.0.0" gives 0.
			Version test = new Version(1, 0, 0);
			Version cur = new Version(1, 0, 0);

			try
			{
				test = new Version(v1);
			}
			catch{}

			try
			{
				cur = new Version(v2);
			}
			catch{}

			return test.CompareTo(cur);
		}

		private LiveUpdateServer _server = null;
		
		private object _syncObject = null;

		public ServerNotifier(LiveUpdateServer server)
		{
			_server = server;
			// One lock object per notifier, handed out by SyncObject for callers to lock on.
			_syncObject = new object();
		}

		#region IClientNotifier members

		/// <summary>
		/// Provide an object that can be syncronized
		/// </summary>
		public object SyncObject()
		{
			return _syncObject;
		}
		#endregion
	}
}
