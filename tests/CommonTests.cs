/*
 * Checks the shared live-update types without a network. It covers settings written and read back
 * with an encoded password, the storage's folder layout with its refresh and clean steps, the
 * sorting of resource collections, and the rules by which a server provider picks the updates a
 * client lacks. The last test drives the base class through a small in-memory provider whose
 * overrides only store and return a catalog, so any filtering seen there comes from the base
 * class. The settings and storage tests each work in their own temporary folder and delete it
 * afterward.
 */
using System;
using System.IO;
using SolnoRa.Common;
using SolnoRa.Common.Utils;
using SolnoRa.LiveUpdate.Common;
using Xunit;

namespace SolnoRa.LiveUpdate.Tests
{
	public class CommonTests
	{
		#region Helpers

		/// <summary>
		/// Alive drives IsAlive, publishing appends to Catalog, every account and resource is
		/// accepted, and the catalog is returned whole, so the results depend on
		/// LiveUpdateServerProvider's own rules alone.
		/// </summary>
		private class CatalogProvider : LiveUpdateServerProvider
		{
			public bool Alive = true;
			public PendingResourceCollection Catalog = new PendingResourceCollection();

			protected override bool IsAlive() { return Alive; }
			protected override bool IsValid(PendingResource resource) { return true; }
			protected override string StoragePath(string path) { return path; }
			protected override void PublishUpdates(PendingResourceCollection resources) { foreach (PendingResource r in resources) Catalog.Add(r); }
			protected override void LogResourceDownload(Credential credential, string id) { }
			protected override void LogRequestAvailableUpdate(Credential credential, PendingResourceCollection resources) { }
			protected override PendingResourceLocation RequestResourceLocation(Credential credential, string id) { return new PendingResourceLocation(); }
			protected override PendingResourceCollection RequestAvailableUpdate(Credential credential) { return Catalog; }
			public override bool CheckUserAccount(Credential credential) { return true; }
		}

		/// <summary>
		/// Product "Prod" with one line; modules given as name, version, minimum version.
		/// </summary>
		private static ProductInformation Product(params string[] modules)
		{
			ProductInformation product = new ProductInformation("Prod", "Prodotto");
			ProductLine line = product.ProductLines.Add(new ProductLine("Linea", ""));
			// Arguments come in threes, so ("M", "1.0", "") is module M at version 1.0 with no
			// minimum.
			for (int i = 0; i < modules.Length; i += 3)
			{
				Module module = line.Modules.Add(new Module());
				module.Name = modules[i];
				module.Version = modules[i + 1];
				module.MinimumVersion = modules[i + 2];
			}
			return product;
		}

		private static PendingResource Stored(Storage storage, string id, DateTime date, PendingResourceTypes type, ProductInformation product)
		{
			PendingResource resource = new PendingResource();
			resource.Id = id;
			resource.Name = id + ".zip";
			resource.Type = type;
			resource.ReleaseDate = date;
			resource.Contents = product;
			// The resource joins the storage before Create runs, and the id is written as the
			// package file's contents, so each package exists on disk for Refresh and Clean to
			// find.
			storage.Resources.Add(resource);
			resource.Create();
			File.WriteAllText(resource.FullPath, id);
			return resource;
		}

		private static string TempFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		#endregion

		[Fact]
		public void SettingsKeepPasswordEncodedAndReadBackWithSectionsAndProxy()
		{
			string folder = TempFolder();
			string path = Path.Combine(folder, "liveupdate.config");
			// Reading a path where no file exists yields default settings, as the ProductName
			// check shows.
			Settings settings = Settings.Read(path);
			Assert.Equal("LiveUpdate", settings.ProductName);
			settings.Username = "cliente";
			settings.SetPassword("segreta");
			settings.ProviderSections["eBridge"]["Path"] = @"C:\eBridge\product.xml";
			settings.Proxy.ConnectionType = ProxySettingsConnectionTypes.Proxy;
			settings.Proxy.Proxys.Add("proxy:3128");
			settings.Proxy.SetPassword("px");
			Assert.True(settings.Write());

			Settings read = Settings.Read(path);
			// The folder is deleted before the asserts; everything they check is already in
			// memory.
			Directory.Delete(folder, true);
			// The password is stored encoded rather than as typed, and it decodes back with the
			// fixed key below.
			Assert.NotEqual("segreta", read.Password);
			Assert.Equal("segreta", Misc.Decode(read.Password, "oTfTtATN"));
			Assert.True(read.CheckPassword("segreta"));
			// CheckPassword accepts both the plain password and its stored encoded form, and
			// rejects any other.
			Assert.True(read.CheckPassword(settings.Password));
			Assert.False(read.CheckPassword("altra"));
			Assert.Equal(@"C:\eBridge\product.xml", read.ProviderSections["eBridge"]["Path"]);
			Assert.Equal("proxy:3128", read.Proxy.Proxys[0]);
			Assert.Equal("px", read.Proxy.GetPassword());
		}

		[Fact]
		public void StoragePathLayoutRefreshAndCleanKeepOnlyWhatNoNewerPackageContains()
		{
			string folder = TempFolder();
			Storage storage = Storage.Read(Path.Combine(folder, "storage.config"));
			DateTime day = new DateTime(2020, 1, 1);
			PendingResource old = Stored(storage, "ab01", day, PendingResourceTypes.Update, Product("M", "1.0", ""));
			PendingResource note = Stored(storage, "ab01_Document", day, PendingResourceTypes.Document, Product("M", "1.0", ""));
			old.AssociatedResourceId = note.Id;
			PendingResource other = Stored(storage, "cd02", day, PendingResourceTypes.Update, Product("N", "1.0", ""));
			PendingResource newer = Stored(storage, "ef03", day.AddDays(1), PendingResourceTypes.Update, Product("M", "1.1", ""));
			PendingResource gone = Stored(storage, "gh04", day, PendingResourceTypes.Update, Product("M", "0.9", ""));
			// The layout is storage folder, product name, the first two characters of the id, the
			// id, then the file name: ab01 becomes Prod/ab/ab01/ab01.zip.
			Assert.Equal(Path.Combine(folder, "Prod", "ab", "ab01", "ab01.zip"), old.FullPath);

			// With its package file gone, gh04 is dropped by Refresh.
			File.Delete(gone.FullPath);
			storage.Refresh();
			Assert.Null(storage.Resources["gh04"]);
			// ab01 and its document hold M 1.0, while ef03, one day later, holds M 1.1, so both
			// are expected to go. cd02 is the only package holding N and ef03 is the newest M, so
			// both stay, in that order when read back.
			storage.Clean();

			Storage read = Storage.Read(Path.Combine(folder, "storage.config"));
			Assert.Equal(new string[] { "cd02", "ef03" }, new string[] { read.Resources[0].Id, read.Resources[1].Id });
			Assert.False(File.Exists(old.FullPath) || File.Exists(note.FullPath));
			Assert.True(File.Exists(read.Resources["ef03"].FullPath));
			Assert.Equal("1.1", read.Resources["ef03"].Contents.GetModules()["M"].Version);
			Directory.Delete(folder, true);
		}

		[Fact]
		public void SortOrdersByDateAndKeepsResourcesOfTheSameDate()
		{
			PendingResourceCollection resources = new PendingResourceCollection();
			DateTime day = new DateTime(2020, 1, 1);
			foreach (string id in new string[] { "c", "a", "b" })
			{
				PendingResource resource = resources.Add(new PendingResource());
				resource.Id = id;
				resource.ReleaseDate = id == "c" ? day.AddDays(-1) : day;
				resource.UseNetwork = true;
			}
			// c is a day earlier, so in descending order it comes last; a and b share a date and
			// come out as b then a, the reverse of their insertion order, with neither dropped.
			resources.Sort(PendingResourceSortBy.Date, PendingResourceSortOrder.Descending);
			Assert.Equal("b a c", resources[0].Id + " " + resources[1].Id + " " + resources[2].Id);
			// the sorted copies still read from the network storage
			Assert.True(resources[0].UseNetwork && resources[2].UseNetwork);
		}

		[Fact]
		public void AvailableUpdatesFollowTheModuleRules()
		{
			CatalogProvider provider = new CatalogProvider();
			// M 1.0 is installed. The 1.2 and 1.1 updates both need 1.0, while the installations
			// are for N and O, which are not installed. The document is appended to the catalog
			// and linked to the first package.
			provider.PublishUpdate("nuova", "p1.zip", "", Product("M", "1.2", "1.0"));
			provider.PublishUpdate("superata", "p2.zip", "", Product("M", "1.1", "1.0"));
			provider.PublishInstallation("modulo nuovo", "n.zip", "", Product("N", "2.0.0", ""));
			provider.PublishInstallation("non installazione", "n2.zip", "", Product("O", "2.1", ""));
			PendingResource document = provider.Catalog.Add(new PendingResource());
			document.Id = "doc";
			document.Type = PendingResourceTypes.Document;
			provider.Catalog[0].AssociatedResourceId = "doc";
			UserInformation info = new UserInformation();
			info.InstalledProducts.Add(Product("M", "1.0", ""));

			PendingResourceCollection found = provider.GetAvailableUpdates(new Credential(), info);

			// Expected: the 1.2 update, then its linked document, then the N installation; the 1.1
			// update and the O installation are left out.
			Assert.Equal(3, found.Count);
			Assert.Equal("nuova", found[0].Description);
			Assert.Same(document, found[1]);
			Assert.Equal("modulo nuovo", found[2].Description);
			// The installed module moves on to the update, keeping where it started.
			Module installed = info.InstalledProducts["Prod"].GetModules()["M"];
			Assert.Equal("1.2 1.0 1.2", installed.Version + " " + installed.MinimumVersion + " " + installed.MaximumVersion);

			// With the service down, the update query throws a plain Exception and the location
			// query gives null, although the override itself would return a location object.
			provider.Alive = false;
			Assert.Throws<Exception>(() => provider.GetAvailableUpdates(new Credential(), info));
			Assert.Null(provider.GetResourceLocation(new Credential(), "x"));
		}
	}
}
