// Stand-in for the vendor's update web service and download site: an HttpListener on 127.0.0.1.
// GET on the service URL answers the discovery document, POST answers SOAP GetUpdates (a refused
// account gets a SOAP fault), GET /files/<id>/<file> serves packages and documents to the
// customer's Basic account.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using SolnoRa.LiveUpdate.Common;

namespace UpdateService
{
	public class UpdateServiceHost
	{
		public const string Namespace = "http://liveupdate.example/UpdateService/";
		private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

		private HttpListener _listener = new HttpListener();
		private CatalogServerProvider _provider;

		public UpdateServiceHost(int port, CatalogServerProvider provider)
		{
			_provider = provider;
			_provider.BaseUrl = "127.0.0.1:" + port;
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public void Start()
		{
			_listener.Start();
			_listener.BeginGetContext(Accept, null);
		}

		public void Stop()
		{
			_listener.Close();
		}

		private void Accept(IAsyncResult result)
		{
			HttpListenerContext context;
			try
			{
				context = _listener.EndGetContext(result);
				_listener.BeginGetContext(Accept, null);
			}
			catch
			{
				return;
			}
			Answer(context);
		}

		private void Answer(HttpListenerContext context)
		{
			try
			{
				string[] segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
				if (segments.Length == 3 && segments[0] == "files")
					SendFile(context, segments[1], Uri.UnescapeDataString(segments[2]));
				else if (context.Request.HttpMethod == "POST")
					GetUpdates(context);
				else
					Write(context, 200, "<?xml version=\"1.0\" encoding=\"utf-8\"?><discovery xmlns=\"http://schemas.xmlsoap.org/disco/\">"
						+ "<soap address=\"" + context.Request.Url.GetLeftPart(UriPartial.Path) + "\" xmlns:q1=\"" + Namespace
						+ "\" binding=\"q1:UpdateServiceSoap\" xmlns=\"http://schemas.xmlsoap.org/disco/soap/\" /></discovery>");
			}
			catch (Exception exc)
			{
				Console.Error.WriteLine(exc);
				// A download the client broke off has its headers sent already.
				try { context.Response.StatusCode = 500; } catch { }
			}
			finally
			{
				try { context.Response.Close(); } catch { }
			}
		}

		private void SendFile(HttpListenerContext context, string id, string file)
		{
			Credential credential = new Credential();
			string authorization = context.Request.Headers["Authorization"];
			if (authorization != null && authorization.StartsWith("Basic "))
			{
				string[] account = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new char[] { ':' }, 2);
				credential.Username = account[0];
				credential.Password = account.Length > 1 ? account[1] : string.Empty;
			}
			if (!_provider.CheckUserAccount(credential))
			{
				context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"LiveUpdate\"");
				context.Response.StatusCode = 401;
				return;
			}
			PendingResource resource = _provider.ReadCatalog()[id];
			string name = null;
			if (resource != null && Path.GetFileName(resource.Name) == file)
				name = resource.Name;
			else if (resource != null && Path.GetFileName(resource.AssociatedName) == file)
				name = resource.AssociatedName;
			if (name == null)
			{
				context.Response.StatusCode = 404;
				return;
			}
			byte[] data = File.ReadAllBytes(_provider.FilePath(name));
			context.Response.ContentType = "application/octet-stream";
			context.Response.ContentLength64 = data.Length;
			context.Response.OutputStream.Write(data, 0, data.Length);
			_provider.UpdateResourceInformation(credential, id);
		}

		/// <summary>
		/// SOAP GetUpdates: the installed products of the request become the customer's
		/// UserInformation, and GetAvailableUpdates picks the packages they can take.
		/// </summary>
		private void GetUpdates(HttpListenerContext context)
		{
			XmlDocument request = new XmlDocument();
			request.Load(context.Request.InputStream);
			XmlNode header = request.GetElementsByTagName("CustomerCredentials", Namespace)[0];
			XmlNode body = request.GetElementsByTagName("GetUpdates", Namespace)[0];
			CustomerCredentials account = header == null ? new CustomerCredentials() : (CustomerCredentials)new XmlSerializer(typeof(CustomerCredentials)).Deserialize(new XmlNodeReader(header));
			GetUpdatesRequest query = (GetUpdatesRequest)new XmlSerializer(typeof(GetUpdatesRequest)).Deserialize(new XmlNodeReader(body));

			Credential credential = new Credential();
			credential.Username = account.Code;
			credential.Password = account.Password;
			if (!_provider.CheckUserAccount(credential))
			{
				Write(context, 500, Envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Le credenziali fornite non sono valide per l'accesso a questo servizio.</faultstring></soap:Fault>"));
				return;
			}

			UserInformation info = new UserInformation();
			foreach (ClientStatus status in query.clientStatus ?? new ClientStatus[0])
			{
				ProductInformation product = new ProductInformation(status.ProductCode, status.ProductCode);
				ProductLine line = new ProductLine(status.ProductCode, status.ProductCode);
				foreach (ModuleIn module in status.Modules ?? new ModuleIn[0])
				{
					Module installed = new Module();
					installed.Name = module.Code;
					installed.Version = module.Version;
					line.Modules.Add(installed);
				}
				product.ProductLines.Add(line);
				info.InstalledProducts.Add(product);
			}

			List<UpdateInfo> updates = new List<UpdateInfo>();
			foreach (PendingResource resource in _provider.GetAvailableUpdates(credential, info))
			{
				UpdateInfo update = new UpdateInfo();
				update.Description = resource.Description;
				update.PackageUrl = _provider.FileUrl(credential, resource.Id, resource.Name);
				update.ReleaseCode = resource.Id;
				update.ReleaseDate = resource.ReleaseDate;
				update.Size = new FileInfo(_provider.FilePath(resource.Name)).Length;
				update.PackageType = resource.Type == PendingResourceTypes.Installation ? LiveUpdateTypes.Module : LiveUpdateTypes.Patch;
				update.ProductCode = resource.Contents.Name;
				List<ModuleOut> modules = new List<ModuleOut>();
				foreach (Module module in resource.Contents.GetModules())
					modules.Add(new ModuleOut { Code = module.Name, Version = module.Version, MinVersion = module.MinimumVersion });
				update.Modules = modules.ToArray();
				if (!string.IsNullOrEmpty(resource.AssociatedName))
					update.DocumentUrl = _provider.FileUrl(credential, resource.Id, resource.AssociatedName);
				updates.Add(update);
			}

			StringWriter result = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(result, new XmlWriterSettings { OmitXmlDeclaration = true }))
				new XmlSerializer(typeof(GetUpdatesResponse)).Serialize(writer, new GetUpdatesResponse { GetUpdatesResult = updates.ToArray() });
			Write(context, 200, Envelope(result.ToString()));
		}

		private static string Envelope(string body)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNamespace + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
		}

		private static void Write(HttpListenerContext context, int status, string xml)
		{
			byte[] data = new UTF8Encoding(false).GetBytes(xml);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = data.Length;
			context.Response.OutputStream.Write(data, 0, data.Length);
		}
	}

	#region SOAP messages (binding UpdateServiceSoap)
	[XmlRoot(Namespace = UpdateServiceHost.Namespace)]
	public class CustomerCredentials
	{
		public string Code;
		public string Password;
	}

	[XmlRoot("GetUpdates", Namespace = UpdateServiceHost.Namespace)]
	public class GetUpdatesRequest
	{
		[XmlArrayItem("ClientStatus")]
		public ClientStatus[] clientStatus;
	}

	public class ClientStatus
	{
		public string ProductCode;
		[XmlArrayItem("Module")]
		public ModuleIn[] Modules;
	}

	public class ModuleIn
	{
		public string Code;
		public string Version;
	}

	[XmlRoot(Namespace = UpdateServiceHost.Namespace)]
	public class GetUpdatesResponse
	{
		[XmlArrayItem("UpdateInfo")]
		public UpdateInfo[] GetUpdatesResult;
	}

	public class UpdateInfo
	{
		public string Description;
		public string PackageUrl;
		public string ReleaseCode;
		public DateTime ReleaseDate;
		public long Size;
		public LiveUpdateTypes PackageType;
		public string ProductCode;
		[XmlArrayItem("ModuleOut")]
		public ModuleOut[] Modules;
		public string DocumentUrl;
	}

	public class ModuleOut
	{
		public string Code;
		public string Version;
		public string MinVersion;
	}
	#endregion
}
