using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Runtime;
using SolnoRa.Runtime.Services.Schedulation;
using Xunit;

namespace SolnoRa.LiveUpdate.Tests
{
	/// <summary>
	/// The update server (005, GarteviaLiveUpdate.exe) with the control panel's client on loopback,
	/// against the update service stand-in. The server keeps its config files beside the tests.
	/// </summary>
	public class ServerTests : IDisposable
	{
		#region Helpers

		/// <summary>
		/// Folder of the test assembly, where the executables and the server's config files sit.
		/// </summary>
		private static readonly string Bin = Path.GetDirectoryName(typeof(ServerTests).Assembly.Location);
		private string _folder = Path.Combine(Path.GetTempPath(), "servertests-" + Guid.NewGuid().ToString("N"));
		private UpdateService.CatalogServerProvider _catalog;
		private UpdateService.UpdateServiceHost _host;
		/// <summary>
		/// Port the server is told to listen on, taken once per test instance.
		/// </summary>
		private int _port = FreePort();

		public ServerTests()
		{
			Directory.CreateDirectory(_folder);
			// Removing the scheduler and status files makes every server start with no remembered
			// tasks or resources.
			foreach (string state in new[] { "scheduler.config", "status.config" })
				File.Delete(Path.Combine(Bin, state));
			_catalog = new UpdateService.CatalogServerProvider(Path.Combine(_folder, "data"), new Dictionary<string, string> { { "mario", "segreto" } });
			int servicePort = FreePort();
			_host = new UpdateService.UpdateServiceHost(servicePort, _catalog);
			_host.Start();
			string installed = Path.Combine(_folder, "ebridge.xml");
			Product("eBridge", "EBRIDGE", "1.0.0.0").Write(installed);
			Settings settings = Settings.Read(Path.Combine(Bin, "liveupdate.config"));
			settings.Url = "http://127.0.0.1:" + servicePort + "/UpdateService.asmx";
			settings.Username = "mario";
			settings.SetPassword("segreto");
			settings.Port = _port;
			settings.MakeInstallable = true;
			settings.StoragePath = Path.Combine(_folder, "storage");
			settings.ProviderSections["eBridge"]["ProductInformationPath"] = installed;
			settings.Write();
		}

		public void Dispose()
		{
			_host.Stop();
			// Errors are ignored, for instance files still held open by a process that has not yet
			// exited.
			try { Directory.Delete(_folder, true); } catch { }
		}

		/// <summary>
		/// Shared by all instances, so ports stay distinct across every test in the run.
		/// </summary>
		private static readonly HashSet<int> Given = new HashSet<int>();

		// A port free now and never handed out before in this run, so two servers never share one.
		internal static int FreePort()
		{
			// Port 0 lets the system pick a free port, which is read back and released at once; a
			// port already handed out makes the method try again.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return Given.Add(port) ? port : FreePort();
		}

		private static ProductInformation Product(string name, string module, string version)
		{
			ProductInformation product = new ProductInformation(name, name);
			Module published = product.ProductLines.Add(new ProductLine(name, name)).Modules.Add(new Module());
			published.Name = module;
			string[] versions = version.Split(':');
			published.Version = versions[0];
			published.MinimumVersion = versions.Length > 1 ? versions[1] : string.Empty;
			return product;
		}

		private string FileWith(string name, string text)
		{
			string path = Path.Combine(_folder, name);
			File.WriteAllText(path, text);
			return path;
		}

		private static void Wait(Func<bool> condition)
		{
			// Polls up to 300 times, 100 ms apart, about 30 seconds, then asserts the condition
			// one last time.
			for (int i = 0; i < 300 && !condition(); i++)
				Thread.Sleep(100);
			Assert.True(condition());
		}

		private static PendingResource Stored(LiveUpdateManager manager, string id, string product, string version, int minutes)
		{
			PendingResource resource = new PendingResource();
			resource.Id = id;
			resource.Name = id + ".zip";
			resource.Type = PendingResourceTypes.Update;
			// Release dates grow with minutes, so resources stored with larger numbers are later.
			resource.ReleaseDate = new DateTime(2020, 1, 1).AddMinutes(minutes);
			resource.Contents = Product(product, product == "LiveUpdate" ? "LIVEUPDATE" : "EBRIDGE", version);
			return manager.Storage.Resources.Add(resource);
		}

		private Process GarteviaLiveUpdate(string command)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "GarteviaLiveUpdate.exe") + "\" " + command);
			info.UseShellExecute = false;
			// its own temp folder: the IPC pipe of /start and /stop lives there
			info.EnvironmentVariables["TMPDIR"] = _folder;
			return Process.Start(info);
		}

		#endregion

		[Fact]
		public void CheckDownloadAndDeleteThroughTheClient()
		{
			LiveUpdateServer server = new LiveUpdateServer();
			server.Start();
			LiveUpdateClient client = new LiveUpdateClient();
			PendingResourceCollection found = null;
			List<string> completed = new List<string>();
			client.NewResources += delegate(object sender, LiveUpdateClientResourcesEventArgs e) { found = e.Resources; };
			client.DownloadComplete += delegate(object sender, LiveUpdateClientResourceEventArgs e) { lock (completed) completed.Add(e.Resource.Id); };
			try
			{
				client.Connect("localhost", _port);
				// Connected alone is not enough; the wait also covers authentication and the
				// arrival of the server's settings.
				Wait(() => client.IsConnected && !client.Authenticating && client.ServerState.Settings.Username == "mario");
				_catalog.PublishUpdate("eBridge 2.0", FileWith("eb.zip", "pacchetto"), FileWith("eb.txt", "note"), Product("eBridge", "EBRIDGE", "2.0.0.0"));
				// Running the resource finder task asks the service for new resources; the
				// published update yields its package and its note document.
				client.Request(client.ServerState.Tasks["::RESOURCEFINDER_TASK::"], TaskRequests.Execute);
				Wait(() => found != null && found.Count == 2);
				PendingResource package = found[0];
				// The document is linked to its package by the package Id plus "_Document".
				Assert.Equal(new object[] { "eb.zip", PendingResourceTypes.Update, package.Id + "_Document" }, new object[] { package.Name, package.Type, package.AssociatedResourceId });

				client.Request(package, ResourceRequests.Download);
				// Downloading the package also brings its associated document.
				Wait(() => completed.Contains(package.Id) && completed.Contains(package.AssociatedResourceId));
				Storage storage = Storage.Read(Path.Combine(_folder, "storage", "storage.config"));
				Assert.Equal("pacchetto", File.ReadAllText(storage.Resources[package.Id].FullPath));
				Assert.Equal("note", File.ReadAllText(storage.Resources[package.AssociatedResourceId].FullPath));
				Wait(() => client.ServerState.StorageResources.Count == 2 && client.ServerState.AvailableResources.Count == 0);

				// Deleting the package also removes its document, since both storage counts fall
				// to zero.
				client.Request(client.ServerState.StorageResources[package.Id], ResourceRequests.Delete);
				Wait(() => client.ServerState.StorageResources.Count == 0);
				Assert.False(File.Exists(storage.Resources[package.Id].FullPath));
				Assert.Empty(Storage.Read(Path.Combine(_folder, "storage", "storage.config")).Resources);
			}
			finally
			{
				client.Disconnect();
				server.Stop();
				server.Dispose();
			}
		}

		[Fact]
		public void ADownloadedSelfUpdateIsNotLaunchedWhenDownloadsAreNotInstallable()
		{
			Settings settings = Settings.Read(Path.Combine(Bin, "liveupdate.config"));
			// The config file is shared by all tests, so the finally block restores
			// MakeInstallable.
			settings.MakeInstallable = false;
			settings.Write();
			LiveUpdateServer server = new LiveUpdateServer();
			bool launched = false;
			server.LiveUpdateManager.Updating += delegate { launched = true; };
			server.Start();
			LiveUpdateClient client = new LiveUpdateClient();
			PendingResourceCollection found = null;
			PendingResource completed = null;
			client.NewResources += delegate(object sender, LiveUpdateClientResourcesEventArgs e) { found = e.Resources; };
			client.DownloadComplete += delegate(object sender, LiveUpdateClientResourceEventArgs e) { completed = e.Resource; };
			try
			{
				client.Connect("localhost", _port);
				Wait(() => client.IsConnected && !client.Authenticating && client.ServerState.Settings.Username == "mario");
				_catalog.PublishInstallation("LiveUpdate 1.4", FileWith("lu14.exe", "setup"), null, Product("LiveUpdate", "LIVEUPDATE", "1.4.0.0"));
				client.Request(client.ServerState.Tasks["::RESOURCEFINDER_TASK::"], TaskRequests.Execute);
				Wait(() => found != null && found.Count == 1);
				client.Request(found[0], ResourceRequests.Download);
				Wait(() => completed != null);
				// With downloads not installable, the self-update arrives with CanInstall off and
				// Updating is never raised.
				Assert.False(completed.CanInstall || launched);
			}
			finally
			{
				client.Disconnect();
				server.Stop();
				server.Dispose();
				settings.MakeInstallable = true;
				settings.Write();
			}
		}

		[Fact]
		public void StoredPackagesAreInstalledInstallableOrTheNextSelfUpdate()
		{
			LiveUpdateServer server = new LiveUpdateServer();
			LiveUpdateManager manager = server.LiveUpdateManager;
			// The server is never started here; only its manager's storage and version logic are
			// used.
			Stored(manager, "same", "eBridge", "1.0.0.0", 1);
			Stored(manager, "newer", "eBridge", "2.0.0.0:1.0.0.0", 2);
			Stored(manager, "toonew", "eBridge", "3.0.0.0:2.0.0.0", 3);
			Stored(manager, "lu14", "LiveUpdate", "1.4.0.0:1.0.0.0", 4);
			Stored(manager, "lu15", "LiveUpdate", "1.5.0.0:1.3.0.0", 5);
			Stored(manager, "lu16", "LiveUpdate", "1.6.0.0:1.0.0.0", 6).CanInstall = false;

			Assert.Equal("same", ((PendingResource)Assert.Single(manager.InstalledResources)).Id);
			PendingResourceCollection installable = manager.InstallableResources;
			Assert.Equal(new[] { "newer", "lu14", "lu15", "lu16" }, new[] { installable[0].Id, installable[1].Id, installable[2].Id, installable[3].Id });
			Assert.Equal(4, installable.Count);
			// the highest allowed version wins; a minimum above the client's version or CanInstall off excludes
			Assert.Equal("lu15", manager.NextUpdate("1.3.0.0").Id);
			Assert.Equal("lu14", manager.NextUpdate("1.2.0.0").Id);
			Assert.Null(manager.NextUpdate("1.5.0.0"));
			server.Dispose();
		}

		[Fact]
		public void StopSwitchEndsTheStandaloneServer()
		{
			Process server = GarteviaLiveUpdate("/start");
			try
			{
				// The pipe file and an accepted TCP connection together show the server is fully
				// up.
				Wait(() => File.Exists(Path.Combine(_folder, "CoreFxPipe_sealuserver")));
				Wait(() => { try { new TcpClient("127.0.0.1", _port).Close(); return true; } catch { return false; } });
				// a second /start finds the running server and ends at once
				Process second = GarteviaLiveUpdate("/start");
				bool ended = second.WaitForExit(10000);
				if (!ended)
					second.Kill();
				Assert.True(ended);
				// /stop is sent through the pipe to the running copy, which must then exit.
				GarteviaLiveUpdate("/stop").WaitForExit(20000);
				Assert.True(server.WaitForExit(30000));

				// with its port taken the server keeps retrying its start, and /stop still ends it
				File.Delete(Path.Combine(_folder, "CoreFxPipe_sealuserver"));
				// The earlier pipe file is deleted first, so its return proves the new copy is up
				// even though the port is held here.
				TcpListener taken = new TcpListener(IPAddress.Any, _port);
				taken.Start();
				server = GarteviaLiveUpdate("/start");
				Wait(() => File.Exists(Path.Combine(_folder, "CoreFxPipe_sealuserver")));
				GarteviaLiveUpdate("/stop").WaitForExit(20000);
				Assert.True(server.WaitForExit(30000));
				taken.Stop();
			}
			finally
			{
				// Kills a copy left running by a failed assertion.
				if (!server.HasExited)
					server.Kill();
			}
		}
	}
}
