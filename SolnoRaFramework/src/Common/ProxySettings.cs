using System;
using System.Collections.Specialized;
using SolnoRa.Common.Utils;

namespace SolnoRa.Common
{
	public enum ProxySettingsConnectionTypes
	{
		NoProxy = 0,
		DefaultProxy = 1,
		Proxy = 2
	}

	public enum ProxySettingsAuthenticationTypes
	{
		None = 0,
		Basic = 1,
		NTLM = 2
	}

	/// <summary>
	/// How the programs reach the internet: directly, through the system proxy or through the
	/// proxies listed in Proxys ("host:port"). The password is kept encoded, as in the settings.
	/// </summary>
	[Serializable]
	public class ProxySettings
	{
		private const string KEY = "oTfTtATN";

		private ProxySettingsConnectionTypes _connectionType = ProxySettingsConnectionTypes.NoProxy;
		private ProxySettingsAuthenticationTypes _authenticationType = ProxySettingsAuthenticationTypes.None;
		private StringCollection _proxys = new StringCollection();
		private string _username = string.Empty;
		private string _password = string.Empty;

		public ProxySettingsConnectionTypes ConnectionType
		{
			get { return _connectionType; }
			set { _connectionType = value; }
		}

		public ProxySettingsAuthenticationTypes AuthenticationType
		{
			get { return _authenticationType; }
			set { _authenticationType = value; }
		}

		/// <summary>
		/// Proxy addresses as "host:port"; only the first one is used.
		/// </summary>
		public StringCollection Proxys
		{
			get { return _proxys; }
		}

		public string Username
		{
			get { return _username; }
			set { _username = value; }
		}

		/// <summary>
		/// The encoded password, as stored; SetPassword and GetPassword work with the plain one.
		/// </summary>
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		public string GetPassword()
		{
			return Misc.Decode(_password, KEY);
		}

		public void SetPassword(string password)
		{
			_password = Misc.Encode(password, KEY);
		}
	}
}
