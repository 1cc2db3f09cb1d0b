using System;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// Customer account on the update service; the password is plain here.
	/// </summary>
	[Serializable]
	public class Credential
	{
		private string _username = string.Empty;
		private string _password = string.Empty;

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
