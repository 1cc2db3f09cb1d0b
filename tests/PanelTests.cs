/*
 * Drives the control panel's dialogs and main form on the test thread, without a user. Dialogs are
 * checked through DoValidation, which the asserts expect to write their fields into the settings
 * or task they were given; the main form is reached by reflection into its private fields and
 * handlers. Answering closes message boxes from a timer, Wait pumps Windows messages until a
 * condition holds, and ShowPanel opens the form modally through the application and runs the test
 * body from the first Idle event. The last test starts a catalog service, a live-update server and
 * the panel application together, then walks through verify, schedule, download, document, install
 * and delete against them.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BindingFlags = System.Reflection.BindingFlags;
using System.Threading;
using System.Windows.Forms;
using SolnoRa.Common;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.Runtime;
using SolnoRa.LiveUpdate.UI;
using SolnoRa.Runtime.Services.Schedulation;
using XPTable.Events;
using XPTable.Models;
using Xunit;

namespace SolnoRa.LiveUpdate.Tests
{
	/// <summary>
	/// The control panel: dialogs through their validation, the main form through its (private)
	/// handlers, offline and against a server started here.
	/// </summary>
	public class PanelTests
	{
		/// <summary>
		/// The index counts only the TextBox children placed directly on the form, in Controls
		/// order, so boxes inside panels or group boxes are not reached.
		/// </summary>
		private static TextBox Box(Form form, int index)
		{
			return form.Controls.OfType<TextBox>().ElementAt(index);
		}

		/// <summary>
		/// Only non-public instance methods are searched; an exception thrown inside the handler
		/// arrives wrapped in a TargetInvocationException.
		/// </summary>
		private static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		private static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		// Runs the action answering Yes to the message boxes it shows; returns how many it showed.
		private static int Answering(Action action)
		{
			int boxes = 0;
			// A WinForms timer ticks on this thread, which a message box's modal loop keeps
			// pumping, so the tick handler can close boxes that open while action runs.
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
			{
				timer.Interval = 100;
				timer.Tick += delegate
				{
					// OpenForms is copied first because closing a box through DialogResult can
					// change the collection during the loop.
					foreach (Form box in new ArrayList(Application.OpenForms))
						if (box.GetType().Name == "MessageBoxForm") { boxes++; box.DialogResult = DialogResult.Yes; }
				};
				timer.Start();
				action();
			}
			return boxes;
		}

		/// <summary>
		/// Pumps messages every 100 ms for at most 300 rounds, about 30 seconds, then asserts the
		/// condition once more, so a timeout fails the test.
		/// </summary>
		private static void Wait(Func<bool> condition)
		{
			for (int i = 0; i < 300 && !condition(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(100);
			}
			Assert.True(condition());
		}

		private static PendingResource Resource(string id, PendingResourceTypes type)
		{
			PendingResource resource = new PendingResource();
			resource.Id = id;
			resource.Type = type;
			resource.Contents = new ProductInformation("eBridge", "eBridge");
			return resource;
		}

		// Opens the panel as the tray does (modal, through the application), runs the jobs in it, closes it.
		private static void ShowPanel(LiveUpdateApplication app, Action<LiveUpdateForm> jobs)
		{
			Exception failure = null;
			EventHandler idle = null;
			// The handler removes itself first so that it runs once, at the first idle moment
			// inside the modal loop that ShowConsole starts, when CurrentForm is the panel.
			Application.Idle += idle = delegate
			{
				Application.Idle -= idle;
				LiveUpdateForm form = (LiveUpdateForm)app.CurrentForm;
				// A failure is kept rather than thrown so that the form still closes and
				// ShowConsole returns; it is rethrown afterward with its original stack trace.
				try { Unlock(form); jobs(form); } catch (Exception e) { failure = e; }
				form.Close();
			};
			app.ShowConsole();
			if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
		}

		private static void Unlock(LiveUpdateForm form)
		{
			// The tool button is set to unpushed and then its click handler runs;
			// LockAndConnectionEnableThePanelActions shows that this unlocks the settings actions.
			Field<Stimulsoft.Controls.StiToolButton>(form, "toolActivate").Pushed = false;
			Call(form, "toolActivate_Click", form, EventArgs.Empty);
		}

		[Fact]
		public void LoginAcceptsOnlyThePanelPassword()
		{
			using (LiveUpdateApplication app = new LiveUpdateApplication())
			using (LoginForm form = new LoginForm(app))
			{
				// The dialog checks the typed text against the password in the application's
				// server settings.
				app.ServerState.Settings.SetPassword("segreta");
				Box(form, 0).Text = "sbagliata";
				Assert.False(form.DoValidation());
				Box(form, 0).Text = "segreta";
				Assert.True(form.DoValidation());
			}
		}

		[Fact]
		public void ServerInformationDefaultsToTheServersPortAndIsWrittenBack()
		{
			// A new file name, so Read finds no file and gives the defaults: localhost and the
			// port of a default Settings.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
			ServerInformation info = ServerInformation.Read(path);
			Assert.Equal("localhost", info.Server);
			Assert.Equal(new Settings().Port, info.Port);
			info.Server = "server1";
			info.Write();
			Assert.Equal("server1", ServerInformation.Read(path).Server);
			File.Delete(path);
		}

		[Fact]
		public void AccountKeepsThePasswordWhenLeftEmpty()
		{
			using (LiveUpdateApplication app = new LiveUpdateApplication())
			{
				Settings settings = app.ServerState.Settings;
				settings.SetPassword("vecchia");
				using (ChangeAccount form = new ChangeAccount(app))
				{
					// The boxes are used in order: 0 user name, 1 password, 2 storage path. With
					// the password box left empty, validation keeps the old password.
					Box(form, 0).Text = "utente";
					Box(form, 2).Text = @"C:\Storage";
					Assert.True(form.DoValidation());
					Assert.True(settings.CheckPassword("vecchia"));
					Box(form, 1).Text = "nuova";
					form.DoValidation();
				}
				// These asserts run after the dialog is disposed, so the values must already be in
				// the settings.
				Assert.Equal("utente", settings.Username);
				Assert.Equal(@"C:\Storage", settings.StoragePath);
				Assert.True(settings.CheckPassword("nuova"));
			}
		}

		[Fact]
		public void ProxySettingsRoundTripThroughTheDialog()
		{
			using (LiveUpdateApplication app = new LiveUpdateApplication())
			{
				ProxySettings proxy = app.ServerState.Settings.Proxy;
				proxy.ConnectionType = ProxySettingsConnectionTypes.Proxy;
				proxy.Proxys.Add("proxy:8080");
				proxy.AuthenticationType = ProxySettingsAuthenticationTypes.Basic;
				proxy.SetPassword("pw");
				using (ProxySettingsForm form = new ProxySettingsForm(app))
				{
					// Validating without edits must write back exactly what the dialog loaded.
					Assert.True(form.DoValidation());
				}
				Assert.Equal(ProxySettingsConnectionTypes.Proxy, proxy.ConnectionType);
				Assert.Equal("proxy:8080", proxy.Proxys.Cast<string>().Single());
				Assert.Equal(ProxySettingsAuthenticationTypes.Basic, proxy.AuthenticationType);
				Assert.Equal("pw", proxy.GetPassword());
			}
		}

		[Fact]
		public void SchedulerDialogsMoveTheNextRunToTheChosenTime()
		{
			using (LiveUpdateApplication app = new LiveUpdateApplication())
			{
				// A weekly download on Mondays at 10 that last ran in the past moves to the next
				// Monday at 10; the download options go to the settings.
				Task download = new Task();
				download.Activated = true;
				download.Mode = TaskStartModes.weekly;
				download.Date = new DateTime(2006, 6, 12, 10, 0, 0);
				app.ServerState.Settings.StorageCleanAfterDownload = false;
				using (SchedDownloadForm form = new SchedDownloadForm(app, download))
				{
					// The last check box is the clean-after-download option, as the
					// StorageCleanAfterDownload assert shows.
					form.Controls.OfType<CheckBox>().Last().Checked = true;
					Assert.True(form.DoValidation());
				}
				Assert.Equal(TaskStartModes.weekly, download.Mode);
				Assert.Equal(DayOfWeek.Monday, download.Date.DayOfWeek);
				Assert.Equal(10, download.Date.Hour);
				Assert.InRange(download.Date, DateTime.Now, DateTime.Now.AddDays(7));
				Assert.True(app.ServerState.Settings.StorageCleanAfterDownload);

				Task check = new Task();
				check.Mode = TaskStartModes.CustomDays;
				check.CustomHours = 8;
				using (SchedAggForm form = new SchedAggForm(app, check))
				{
					// Choosing the first radio button turns the check on, as Activated shows.
					form.Controls.OfType<RadioButton>().First().Checked = true;
					Assert.True(form.DoValidation());
				}
				Assert.True(check.Activated);
				Assert.Equal(8, check.CustomHours);
				// CustomDays with 8 hours puts the next check 8 hours after validation; the lower
				// bound of 7.9 hours allows 6 minutes between validation and this assert.
				Assert.InRange(check.Date, DateTime.Now.AddHours(7.9), DateTime.Now.AddHours(8));
			}
		}

		[Fact]
		public void LockAndConnectionEnableThePanelActions()
		{
			// A product file without modules is enough for the provider; it is deleted after the
			// application is disposed.
			string information = Path.GetTempFileName();
			new ProductInformation("eBridge", "eBridge").Write(information);
			using (LiveUpdateApplication app = new LiveUpdateApplication())
			{
				Section options = new Section("eBridge");
				options["ProductInformationPath"] = information;
				app.LiveUpdateClient.ProductProviders["eBridge"].SetOptions(options);
				app.ServerState.StorageResources.Add(Resource("pacchetto", PendingResourceTypes.Update));
				using (LiveUpdateForm form = new LiveUpdateForm(app))
				{
					// Column 3 of a stored row is its install button and column 7 its delete
					// button, as PanelJobsAgainstARunningServer uses them.
					Row stored = Field<TableModel>(form, "tmStorage").Rows[0];
					Assert.False(Field<Control>(form, "cmdChange").Enabled);
					Assert.False(stored.Cells[3].Enabled);
					Unlock(form);
					// unlocked: settings and (local) install open up; server actions need the server
					Assert.True(Field<Control>(form, "cmdChange").Enabled);
					Assert.True(stored.Cells[3].Enabled);
					Assert.False(stored.Cells[7].Enabled);
					// No server is connected here, so the verify tool stays disabled.
					Assert.False(Field<Control>(form, "toolVerify").Enabled);
				}
			}
			File.Delete(information);
		}

		[Fact]
		public void SummaryAndStorageFilterFollowTheServerState()
		{
			using (LiveUpdateApplication app = new LiveUpdateApplication())
			{
				ServerState state = app.ServerState;
				Task download = state.Tasks.Add(new Task());
				download.Id = "::DOWNLOADMANAGER_TASK::";
				download.Activated = true;
				download.Mode = TaskStartModes.weekly;
				download.Date = new DateTime(2024, 6, 3, 10, 30, 0);
				Task finder = state.Tasks.Add(new Task());
				finder.Id = "::RESOURCEFINDER_TASK::";
				finder.Activated = true;
				finder.Mode = TaskStartModes.Custom;
				finder.CustomHours = 1;
				finder.CustomMinute = 45;
				// Only the finder is marked as run; the download task keeps the Task default,
				// which the asserts expect to read as never run.
				finder.NeverExecuted = false;
				finder.LastDate = new DateTime(2024, 6, 1, 8, 5, 0);
				state.StorageResources.Add(Resource("installato", PendingResourceTypes.Update));
				state.StorageResources.Add(Resource("nuovo", PendingResourceTypes.Installation));
				state.StorageResources.Add(Resource("nota", PendingResourceTypes.Document));
				state.InstalledResources.Add(Resource("installato", PendingResourceTypes.Update));
				using (LiveUpdateForm form = new LiveUpdateForm(app))
				{
					Func<string, string> text = name => Field<Label>(form, name).Text;
					Assert.Equal(new[] { "Scarica ogni lunedì alle 10.00.", "Mai effettuato.", "Prossimo download previsto il " + download.Date.ToString("dd/MM/yyyy HH:mm") + "." },
						new[] { text("lblScheduler1"), text("lblScheduler2"), text("lblScheduler3") });
					// 1 h 45 min reads as whole hours; no date, no next check
					Assert.Equal(new[] { "Verifica ogni 1 ore.", "Ultima verifica effettuata il " + finder.LastDate.ToString("dd/MM/yyyy HH:mm") + ".", "" },
						new[] { text("lblScheduler4"), text("lblScheduler5"), text("lblScheduler6") });
					// documents do not count; the installed update is listed only when all are shown
					Assert.Equal("1 aggiornamenti scaricati non risultano installati.", text("lblDownloads1"));
					// Of three stored resources, one is a document, which leaves 2 counted; one of
					// those is installed, which leaves 1 not installed and 1 row until all are
					// shown.
					Assert.Equal("2 aggiornamenti scaricati.", text("lblDownloads2"));
					Assert.Equal(1, Field<TableModel>(form, "tmStorage").Rows.Count);
					Field<RadioButton>(form, "optShowAllDownloads").Checked = true;
					Assert.Equal(2, Field<TableModel>(form, "tmStorage").Rows.Count);
				}
			}
		}

		[Fact]
		public void PanelJobsAgainstARunningServer()
		{
			// The settings are written into the test binaries folder below. The scheduler and
			// status files there are deleted first, so none saved by a previous run is present.
			string bin = Path.GetDirectoryName(typeof(PanelTests).Assembly.Location);
			string folder = Path.Combine(Path.GetTempPath(), "paneltests-" + Guid.NewGuid().ToString("N"));
			string installed = Path.Combine(folder, "ebridge.xml"), package = Path.Combine(folder, "eb.zip"), note = Path.Combine(folder, "nota.pdf");
			Directory.CreateDirectory(Path.Combine(folder, "pkg"));
			foreach (string state in new[] { "scheduler.config", "status.config" })
				File.Delete(Path.Combine(bin, state));
			// eBridge 2.0 installed; the setup of the 2.1 package makes it 2.1
			ProductInformation product = new ProductInformation("eBridge", "eBridge");
			Module module = product.ProductLines.Add(new ProductLine("eBridge", "eBridge")).Modules.Add(new Module());
			module.Name = "EBR";
			module.Version = "2.0.0.0";
			product.Write(installed);
			CompilerParameters setup = new CompilerParameters(new string[0], Path.Combine(folder, "pkg", "setup.exe"));
			setup.GenerateExecutable = true;
			new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(setup, "class S { static void Main() { string p = @\"" + installed +
				"\"; System.IO.File.WriteAllText(p, System.IO.File.ReadAllText(p).Replace(\"2.0.0.0\", \"2.1.0.0\")); } }");
			new SolnoRa.Runtime.Compression.Zip.FastZip().CreateZip(package, Path.Combine(folder, "pkg"), false, "");
			File.WriteAllText(note, "nota");
			// The same product object, now at 2.1, becomes the published package's contents; the
			// installed file was already written at 2.0.
			module.Version = "2.1.0.0";
			UpdateService.CatalogServerProvider catalog = new UpdateService.CatalogServerProvider(Path.Combine(folder, "data"), new Dictionary<string, string> { { "mario", "segreto" } });
			catalog.PublishUpdate("eBridge 2.1", package, note, product);
			int servicePort = ServerTests.FreePort();
			UpdateService.UpdateServiceHost host = new UpdateService.UpdateServiceHost(servicePort, catalog);
			host.Start();
			Settings settings = Settings.Read(Path.Combine(bin, "liveupdate.config"));
			settings.Url = "http://127.0.0.1:" + servicePort + "/UpdateService.asmx";
			settings.Username = "mario";
			settings.SetPassword("segreto");
			// The panel connection gets a second free port, separate from the service's port.
			settings.Port = ServerTests.FreePort();
			settings.StoragePath = Path.Combine(folder, "storage");
			settings.ProviderSections["eBridge"]["ProductInformationPath"] = installed;
			settings.Write();
			LiveUpdateServer server = new LiveUpdateServer();
			server.Start();
			LiveUpdateApplication app = new LiveUpdateApplication();
			try
			{
				app.ServerInformation.Server = "localhost";
				app.ServerInformation.Port = settings.Port;
				app.Start();
				// The two available resources are the package and its document.
				Wait(() => app.IsConnected && !app.LiveUpdateClient.Authenticating && app.ServerState.AvailableResources.Count == 2);
				ShowPanel(app, form =>
				{
					// check now: the wait ends with the search; the update is listed, its document not
					Call(form, "DoVerify");
					Assert.Equal("eBridge 2.1", Field<TableModel>(form, "tmAvailableUpdates").Rows.Cast<Row>().Single().Cells[0].Text);
					// Scheduler rows carry their Task in Tag; checking the finder's box and
					// running the handler must activate that task on the server.
					Row finder = Field<TableModel>(form, "tmScheduler").Rows.Cast<Row>().Single(row => ((Task)row.Tag).Id == "::RESOURCEFINDER_TASK::");
					finder.Cells[0].Checked = true;
					Call(form, "tableScheduler_CellCheckChanged", form, new CellCheckBoxEventArgs(finder.Cells[0], 0, finder.Index));
					Wait(() => server.LiveUpdateManager.Scheduler.SystemTasks["::RESOURCEFINDER_TASK::"].Activated);
				});
				// a panel opened again follows the server like the first
				ShowPanel(app, form =>
				{
					// download all, confirmed: package and document reach the storage
					Assert.Equal(1, Answering(() => Call(form, "DoDownload")));
					TableModel storage = Field<TableModel>(form, "tmStorage");
					Wait(() => app.ServerState.StorageResources.Count == 2 && storage.Rows.Count == 1);
					// click builds the event arguments for one column of the first storage row:
					// column 5 opens the document, 3 installs, 7 deletes and 10 is the can-install
					// check box.
					Func<int, CellButtonEventArgs> click = column => new CellButtonEventArgs(storage.Rows[0].Cells[column], column, 0);
					string id = ((PendingResource)click(0).Cell.Row.Tag).Id;
					// the document is prepared and handed to a viewer (where one is installed, it finds no display and ends)
					string display = Environment.GetEnvironmentVariable("DISPLAY");
					Environment.SetEnvironmentVariable("DISPLAY", ":999");
					Answering(() => Call(form, "tableStorage_CellButtonClicked", form, click(5)));
					Environment.SetEnvironmentVariable("DISPLAY", display);
					// A single copy of the document under the temporary documents folder shows
					// that it was prepared.
					Assert.Single(Directory.GetFiles(Path.Combine(Path.GetTempPath(), "Gartevia Live Update Documents"), "nota.pdf", SearchOption.AllDirectories));
					Cell canInstall = click(10).Cell;
					canInstall.Checked = false;
					// Clearing the check box must reach the server's own storage, not just the
					// panel's copy.
					Call(form, "tableStorage_CellCheckChanged", form, new CellCheckBoxEventArgs(canInstall, 10, 0));
					Wait(() => !server.LiveUpdateManager.Storage.Resources[id].CanInstall);
					// install, confirmed: the setup runs, the refreshed installed state lists the package
					Assert.Equal(1, Answering(() => Call(form, "tableStorage_CellButtonClicked", form, click(3))));
					Wait(() => app.ServerState.InstalledResources[id] != null);
					// installed, it is listed only with all shown; deleted, confirmed, it leaves the storage
					Field<RadioButton>(form, "optShowAllDownloads").Checked = true;
					// The path is read before deletion so the removal of the file can be checked
					// afterward.
					string file = server.LiveUpdateManager.Storage.Resources[id].FullPath;
					Assert.Equal(1, Answering(() => Call(form, "tableStorage_CellButtonClicked", form, click(7))));
					Wait(() => app.ServerState.StorageResources[id] == null && !File.Exists(file));
				});
			}
			finally
			{
				// Everything is shut down: first the panel application, then the server, then the
				// service host; errors while deleting the folder are ignored.
				app.Stop();
				app.Dispose();
				server.Stop();
				server.Dispose();
				host.Stop();
				try { Directory.Delete(folder, true); } catch { }
			}
		}
	}
}
