/*
 * Exercises the update-service client against a real service host on the loopback interface. xUnit
 * builds a new instance for each test, so the constructor's temporary folder, its catalog with one
 * account and its host on a newly chosen port belong to that test alone; Dispose stops the host
 * and deletes the folder. Tests publish packages into the catalog and ask the client what a
 * described installation lacks. They also resolve a package's download location and fetch it
 * through BITS, and run the product provider's installer task on a scheduler against a storage
 * built locally. Helpers build product descriptions, stored zip packages and credentials that
 * differ only by password.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SolnoRa.LiveUpdate.Client;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.Runtime.Services.Schedulation;
using Xunit;

namespace SolnoRa.LiveUpdate.Tests
{
	/// <summary>
	/// The update-service provider (003) as the update server uses it, against the update service
	/// stand-in started on a free loopback port.
	/// </summary>
	public class ClientTests : IDisposable
	{
		#region Helpers

		/// <summary>
		/// A unique folder name per instance keeps each test's files apart from those of any other
		/// test.
		/// </summary>
		private string _folder = Path.Combine(Path.GetTempPath(), "clienttests-" + Guid.NewGuid().ToString("N"));
		private UpdateService.CatalogServerProvider _catalog;
		private UpdateService.UpdateServiceHost _host;
		private string _url;

		public ClientTests()
		{
			Directory.CreateDirectory(_folder);
			// The catalog keeps its published files under the data subfolder and knows a single
			// account; RefusedAccountGetsTheServiceMessage shows that a wrong password is turned
			// down.
			_catalog = new UpdateService.CatalogServerProvider(Path.Combine(_folder, "data"), new Dictionary<string, string> { { "mario", "segreto" } });
			int port = ServerTests.FreePort();
			_url = "http://127.0.0.1:" + port + "/UpdateService.asmx";
			// The host serves the catalog on the chosen port at the address held in _url; it is
			// started before any client call and stopped in Dispose.
			_host = new UpdateService.UpdateServiceHost(port, _catalog);
			_host.Start();
		}

		public void Dispose()
		{
			_host.Stop();
			// Errors while deleting the folder are ignored, so a file still in use does not fail
			// the test.
			try { Directory.Delete(_folder, true); } catch { }
		}

		private string FileWith(string name, string text)
		{
			string path = Path.Combine(_folder, name);
			File.WriteAllText(path, text);
			return path;
		}

		private static ProductInformation Product(string line, params string[] modules)
		{
			ProductInformation product = new ProductInformation("eBridge", "eBridge");
			ProductLine productLine = product.ProductLines.Add(new ProductLine(line, line + " di eBridge"));
			for (int i = 0; i < modules.Length; i += 2)
			{
				Module module = productLine.Modules.Add(new Module());
				module.Name = modules[i];
				module.Description = "Modulo " + modules[i];
				string[] versions = modules[i + 1].Split(':');
				module.Version = versions[0];
				module.MinimumVersion = versions.Length > 1 ? versions[1] : string.Empty;
			}
			return product;
		}

		private SolnoRaLiveUpdateClient StartedClient(string url)
		{
			SolnoRaLiveUpdateClient client = new SolnoRaLiveUpdateClient(url);
			client.Start();
			return client;
		}

		/// <summary>
		/// Minimal manager for the installer task: all it offers is a Scheduler loaded from the
		/// given file.
		/// </summary>
		private class Manager : ILiveUpdateManager
		{
			public Manager(string path) { Scheduler = Scheduler.Read(path); }
			public Scheduler Scheduler { get; private set; }
		}

		/// <summary>
		/// Adds a stored update whose contents declare module EBR at the given version. It then
		/// zips a folder holding one file, named after the id and containing the version, into the
		/// resource's path, so the names of the extracted files tell which packages the installer
		/// unpacked.
		/// </summary>
		private void Store(Storage storage, string id, string version)
		{
			PendingResource resource = new PendingResource();
			resource.Id = id;
			resource.Name = "pacchetto.zip";
			resource.Type = PendingResourceTypes.Update;
			resource.Contents = Product("Base", "EBR", version);
			storage.Resources.Add(resource).Create();
			string content = Directory.CreateDirectory(Path.Combine(_folder, id)).FullName;
			File.WriteAllText(Path.Combine(content, id + ".txt"), version);
			new SolnoRa.Runtime.Compression.Zip.FastZip().CreateZip(resource.FullPath, content, false, "");
		}

		/// <summary>
		/// Credential for the catalog's single user; only the password varies between tests.
		/// </summary>
		private static Credential Account(string password)
		{
			Credential credential = new Credential();
			credential.Username = "mario";
			credential.Password = password;
			return credential;
		}

		#endregion

		[Fact]
		public void AvailableResourcesAreTheNewerPackagesWithTheirDocuments()
		{
			// Three packages: an update of EBR to 2.1 that needs at least 2.0 and comes with a
			// note, an installation of EXT 1.5, and an update of EBR to 1.9. The installed product
			// has EBR 2.0 in line Base and EXT 1.0 in line Extra, so the 1.9 update is older than
			// what is installed and the asserts expect it to be left out.
			_catalog.PublishUpdate("Correzioni", FileWith("fix.zip", "fix"), FileWith("note.txt", "note"), Product("x", "EBR", "2.1.0.0:2.0.0.0"));
			_catalog.PublishInstallation("Modulo extra", FileWith("extra.zip", "extra"), null, Product("x", "EXT", "1.5.0.0"));
			_catalog.PublishUpdate("Vecchio", FileWith("old.zip", "old"), null, Product("x", "EBR", "1.9.0.0"));
			UserInformation user = new UserInformation();
			ProductInformation installed = user.InstalledProducts.Add(Product("Base", "EBR", "2.0.0.0"));
			installed.ProductLines.Add(Product("Extra", "EXT", "1.0.0.0").ProductLines[0]);

			SolnoRaLiveUpdateClient client = StartedClient(_url);
			// This call only has to succeed; its result is not checked.
			client.IsAlive();
			PendingResourceCollection resources = client.RequestAvailableResources(Account("segreto"), user);

			// The three results are the fix, the document published with it, and the installation.
			// Size 3 is the byte length of the text "fix". The module is expected under the
			// installed line Base, although it was published under line x. The document's id is
			// the fix's id with "_Document" appended, and the fix points back to it through
			// AssociatedResourceId.
			Assert.Equal(3, resources.Count);
			PendingResource fix = resources[0], document = resources[1], extra = resources[2];
			Assert.Equal(new object[] { "fix.zip", PendingResourceTypes.Update, "Correzioni", 3m }, new object[] { fix.Name, fix.Type, fix.Description, fix.Size });
			Module module = fix.Contents.ProductLines["Base"].Modules["EBR"];
			Assert.Equal(new[] { "2.1.0.0", "2.0.0.0", "Modulo EBR" }, new[] { module.Version, module.MinimumVersion, module.Description });
			Assert.Equal(new object[] { fix.Id + "_Document", PendingResourceTypes.Document, "note.txt", document.Id }, new object[] { document.Id, document.Type, document.Name, fix.AssociatedResourceId });
			Assert.Equal(new object[] { "extra.zip", PendingResourceTypes.Installation, "1.5.0.0" }, new object[] { extra.Name, extra.Type, extra.Contents.ProductLines["Extra"].Modules["EXT"].Version });
			client.Stop();
		}

		[Fact]
		public void RefusedAccountGetsTheServiceMessage()
		{
			SolnoRaLiveUpdateClient client = StartedClient(_url);
			// A wrong password must surface as an exception carrying the service's text, not as an
			// empty result.
			Exception error = Assert.ThrowsAny<Exception>(() => client.RequestAvailableResources(Account("sbagliata"), new UserInformation()));
			Assert.Contains("credenziali", error.Message);
		}

		[Fact]
		public void IsAliveFailsWithAMessageWhenTheServiceIsDown()
		{
			// A freshly chosen port with no host started on it, so the client cannot reach a
			// service.
			SolnoRaLiveUpdateClient client = StartedClient("http://127.0.0.1:" + ServerTests.FreePort() + "/UpdateService.asmx");
			Exception error = Assert.ThrowsAny<Exception>(() => client.IsAlive());
			Assert.False(string.IsNullOrEmpty(error.Message));
		}

		[Fact]
		public void LocatedPackageIsDownloadedByBits()
		{
			_catalog.PublishUpdate("Correzioni", FileWith("fix.zip", "contenuto"), null, Product("x", "EBR", "2.1.0.0"));
			UserInformation user = new UserInformation();
			user.InstalledProducts.Add(Product("Base", "EBR", "2.0.0.0"));
			SolnoRaLiveUpdateClient client = StartedClient(_url);
			PendingResource package = client.RequestAvailableResources(Account("segreto"), user)[0];

			// The location carries the account from the credential and a download URL on the
			// host's port, of the form /files/<id>/<name>.
			PendingResourceLocation location = client.RequestResourceLocation(Account("segreto"), package.Id, package.Url);
			Assert.Equal(new[] { "mario", "segreto", "http://127.0.0.1:" + new Uri(_url).Port + "/files/" + package.Id + "/fix.zip" },
				new[] { location.Username, location.Password, location.Url });
			// a URL that carries no account is kept whole, with an empty one
			PendingResourceLocation open = client.RequestResourceLocation(Account("segreto"), "x", "http://127.0.0.1/a@b/fix.zip");
			// The '@' comes after the host, inside the path, so the URL has no user part to split
			// off.
			Assert.Equal(new[] { "", "", "http://127.0.0.1/a@b/fix.zip" }, new[] { open.Username, open.Password, open.Url });

			string target = Path.Combine(_folder, "scaricato.zip");
			// BITS transfers in the background; the Transferred event sets this, and the test
			// waits up to 20 seconds, reporting the job's error description if the wait times out.
			ManualResetEvent transferred = new ManualResetEvent(false);
			SolnoRa.Runtime.Services.BITS.Job job = new SolnoRa.Runtime.Services.BITS.Manager().CreateJob("test");
			job.Transferred += delegate { transferred.Set(); };
			job.SetCredential(location.Username, location.Password);
			job.AddFile(location.Url, target);
			job.ResumeJob();
			Assert.True(transferred.WaitOne(20000), job.ErrorDescription);
			// In BITS a job's files only appear at their destination once the job is completed, so
			// the read below depends on this call.
			job.Complete();
			Assert.Equal("contenuto", File.ReadAllText(target));
		}

		[Fact]
		public void EBridgeTaskInstallsTheStoredPackagesNewerThanTheInstalledProduct()
		{
			// The installed product is described in a file: line Base with EBR 2.0.
			string information = Path.Combine(_folder, "ebridge.xml");
			Product("Base", "EBR", "2.0.0.0").Write(information);
			Storage storage = Storage.Read(Path.Combine(_folder, "storage.config"));
			// Three stored packages: 2.1 is newer, 1.9 is older, and 2.2 is newer but flagged not
			// to install. Write saves that flag before the provider reads the storage.
			Store(storage, "aa-nuovo", "2.1.0.0");
			Store(storage, "bb-vecchio", "1.9.0.0");
			Store(storage, "cc-bloccato", "2.2.0.0");
			storage.Resources["cc-bloccato"].CanInstall = false;
			storage.Write();
			// The provider comes from a client with an empty URL, since this test contacts no
			// service. It is given the product file and the storage, and once Start has run, the
			// scheduler has the installer system task.
			ProductProviderBase provider = new SolnoRaLiveUpdateClient(string.Empty).Providers["eBridge"];
			Section options = new Section("eBridge");
			options["ProductInformationPath"] = information;
			provider.SetOptions(options);
			provider.SetStorage(Path.Combine(_folder, "storage.config"));
			Manager manager = new Manager(Path.Combine(_folder, "scheduler.config"));
			provider.Start(manager);

			ManualResetEvent done = new ManualResetEvent(false);
			manager.Scheduler.TaskComplete += delegate { done.Set(); };
			// The installer task is forced, and the test then waits up to 10 seconds for the
			// scheduler to report a completed task.
			manager.Scheduler.SystemTasks["::EBRIDGEINSTALLER_TASK::"].Force = true;
			manager.Scheduler.Start();
			Assert.True(done.WaitOne(10000));
			manager.Scheduler.Stop();
			provider.Stop(manager);
			// the installer extracted the newer package only, not the one flagged not to install (no setup to run)
			string[] extracted = Directory.GetFiles(Path.Combine(Path.GetTempPath(), "eBridge Live Update"), "*.txt", SearchOption.AllDirectories);
			// Each package holds a single text file named after its id, so finding only
			// aa-nuovo.txt means neither the older package nor the flagged one was extracted.
			Assert.Equal(new[] { "aa-nuovo.txt" }, Array.ConvertAll(extracted, Path.GetFileName));
		}
	}
}
