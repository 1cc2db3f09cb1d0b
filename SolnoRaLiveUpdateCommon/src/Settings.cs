using System;
using SolnoRa.Common;
using SolnoRa.Common.Utils;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// Server settings, kept in liveupdate.config and sent to the panels. The account password is
	/// stored encoded (Misc.Encode with the settings key).
	/// </summary>
	[Serializable]
	public class Settings
	{
		#region Fields

		private const string KEY = "oTfTtATN";

		private string _url = string.Empty;
		private string _username = string.Empty;
		private string _password = string.Empty;
		private int _port = 8765;
		private string _storagePath = string.Empty;
		private string _networkStoragePath = string.Empty;
		private string _productName = "LiveUpdate";
		private int _checkUpdateTimeout = 3600000;
		private bool _makeInstallable = true;
		private bool _storageCleanAfterDownload = false;
		private bool _requirePasswordForPanelAccess = false;
		private ProxySettings _proxy = new ProxySettings();
		private SectionCollection _providerSections = new SectionCollection();
		private string _path = string.Empty;

		#endregion

		#region Properties

		/// <summary>
		/// Address of the update service.
		/// </summary>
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

		/// <summary>
		/// The encoded password, as stored.
		/// </summary>
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		/// <summary>
		/// TCP port the server listens on for the panels.
		/// </summary>
		public int Port
		{
			get { return _port; }
			set { _port = value; }
		}

		public string StoragePath
		{
			get { return _storagePath; }
			set { _storagePath = value; }
		}

		public string NetworkStoragePath
		{
			get { return _networkStoragePath; }
			set { _networkStoragePath = value; }
		}

		/// <summary>
		/// Product name of LiveUpdate itself in the update service.
		/// </summary>
		public string ProductName
		{
			get { return _productName; }
			set { _productName = value; }
		}

		/// <summary>
		/// Milliseconds between the server's checks for its own new version.
		/// </summary>
		public int CheckUpdateTimeout
		{
			get { return _checkUpdateTimeout; }
			set { _checkUpdateTimeout = value; }
		}

		public bool MakeInstallable
		{
			get { return _makeInstallable; }
			set { _makeInstallable = value; }
		}

		public bool StorageCleanAfterDownload
		{
			get { return _storageCleanAfterDownload; }
			set { _storageCleanAfterDownload = value; }
		}

		public bool RequirePasswordForPanelAccess
		{
			get { return _requirePasswordForPanelAccess; }
			set { _requirePasswordForPanelAccess = value; }
		}

		public ProxySettings Proxy
		{
			get { return _proxy; }
			set { _proxy = value; }
		}

		public SectionCollection ProviderSections
		{
			get { return _providerSections; }
		}

		#endregion

		#region Methods

		public void SetPassword(string password)
		{
			_password = Misc.Encode(password, KEY);
		}

		/// <summary>
		/// True when the password, given plain or encoded as stored, is the account's.
		/// </summary>
		public bool CheckPassword(string password)
		{
			return _password == password || _password == Misc.Encode(password, KEY);
		}

		/// <summary>
		/// An absent or unreadable file gives the default settings, which Write() saves there.
		/// </summary>
		public static Settings Read(string path)
		{
			Settings settings = Misc.ReadXml(typeof(Settings), path) as Settings;
			if (settings == null)
				settings = new Settings();
			settings._path = path;
			return settings;
		}

		public bool Write()
		{
			return Misc.WriteXml(this, _path);
		}

		#endregion
	}
}
