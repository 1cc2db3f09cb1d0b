using System;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// Where a resource is downloaded from, with the account the download site asks for.
	/// </summary>
	[Serializable]
	public class PendingResourceLocation
	{
		private string _id = string.Empty;
		private string _url = string.Empty;
		private string _username = string.Empty;
		private string _password = string.Empty;

		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}

		public string Username
		{
			get { return _username; }
			set { _username = value; }
		}

		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}
	}
}
