// Stand-in for the vendor's update web service: the catalog side, built on the project's own
// LiveUpdateServerProvider (this subclass is that library's example). Packages and documents are
// copied under <data>/files, the catalog is <data>/catalog.xml, requests and downloads are logged in <data>/service.log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SolnoRa.LiveUpdate.Common;

namespace UpdateService
{
	public class CatalogServerProvider : LiveUpdateServerProvider
	{
		private string _data;
		private IDictionary<string, string> _customers;
		private string _baseUrl = string.Empty;

		public CatalogServerProvider(string data, IDictionary<string, string> customers)
		{
			_data = Path.GetFullPath(data);
			_customers = customers;
			Directory.CreateDirectory(Path.Combine(_data, "files"));
		}

		/// <summary>
		/// Root of the download site, e.g. "127.0.0.1:8080"; package URLs are built on it.
		/// </summary>
		public string BaseUrl
		{
			set { _baseUrl = value; }
		}

		public string FilePath(string name)
		{
			return Path.Combine(Path.Combine(_data, "files"), name);
		}

		/// <summary>
		/// "http://user:password@host:port/files/<id>/<file name>": the customer's account travels in
		/// the URL, as the client's RequestResourceLocation expects.
		/// </summary>
		public string FileUrl(Credential credential, string id, string name)
		{
			return string.Format("http://{0}:{1}@{2}/files/{3}/{4}", Uri.EscapeDataString(credential.Username),
				Uri.EscapeDataString(credential.Password), _baseUrl, id, Uri.EscapeDataString(Path.GetFileName(name)));
		}

		public PendingResourceCollection ReadCatalog()
		{
			lock (this)
			{
				string path = Path.Combine(_data, "catalog.xml");
				if (!File.Exists(path))
					return new PendingResourceCollection();
				using (StreamReader reader = new StreamReader(path))
					return (PendingResourceCollection)new XmlSerializer(typeof(PendingResourceCollection)).Deserialize(reader);
			}
		}

		protected override bool IsAlive()
		{
			return Directory.Exists(_data);
		}

		protected override bool IsValid(PendingResource resource)
		{
			return File.Exists(FilePath(resource.Name));
		}

		/// <summary>
		/// Copies a published file into the site under a new folder and returns its name there;
		/// no file (no note) gives an empty name.
		/// </summary>
		protected override string StoragePath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return string.Empty;
			string name = Guid.NewGuid().ToString("N") + "/" + Path.GetFileName(path);
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath(name)));
			File.Copy(path, FilePath(name));
			return name;
		}

		protected override void PublishUpdates(PendingResourceCollection resources)
		{
			lock (this)
			{
				PendingResourceCollection catalog = ReadCatalog();
				foreach (PendingResource resource in resources)
					catalog.Add(resource);
				using (StreamWriter writer = new StreamWriter(Path.Combine(_data, "catalog.xml")))
					new XmlSerializer(typeof(PendingResourceCollection)).Serialize(writer, catalog);
			}
		}

		protected override void LogResourceDownload(Credential credential, string id)
		{
			Log(credential.Username + " scarica " + id);
		}

		protected override void LogRequestAvailableUpdate(Credential credential, PendingResourceCollection resources)
		{
			Log(credential.Username + " riceve " + resources.Count + " aggiornamenti");
		}

		protected override PendingResourceLocation RequestResourceLocation(Credential credential, string id)
		{
			PendingResource resource = ReadCatalog()[id];
			if (resource == null)
				return null;
			PendingResourceLocation location = new PendingResourceLocation();
			location.Id = id;
			location.Url = FileUrl(credential, id, resource.Name);
			location.Username = credential.Username;
			location.Password = credential.Password;
			return location;
		}

		protected override PendingResourceCollection RequestAvailableUpdate(Credential credential)
		{
			return ReadCatalog();
		}

		public override bool CheckUserAccount(Credential credential)
		{
			string password;
			return credential.Username != null && _customers.TryGetValue(credential.Username, out password) && password == credential.Password;
		}

		private void Log(string message)
		{
			lock (_customers)
				File.AppendAllText(Path.Combine(_data, "service.log"), DateTime.Now.ToString("s") + " " + message + Environment.NewLine);
		}
	}
}
