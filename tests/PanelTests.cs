using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SolnoRa.Common;
using SolnoRa.LiveUpdate.Common;
using SolnoRa.LiveUpdate.UI;
using SolnoRa.Runtime.Services.Schedulation;
using Xunit;

namespace SolnoRa.LiveUpdate.Tests
{
	/// <summary>
	/// The control panel's dialogs and server selection, through their own validation.
	/// </summary>
	public class PanelTests
	{
		private static TextBox Box(Form form, int index)
		{
			return form.Controls.OfType<TextBox>().ElementAt(index);
		}

		[Fact]
		public void LoginAcceptsOnlyThePanelPassword()
		{
			using (LiveUpdateApplication app = new LiveUpdateApplication())
			using (LoginForm form = new LoginForm(app))
			{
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
					Box(form, 0).Text = "utente";
					Box(form, 2).Text = @"C:\Storage";
					Assert.True(form.DoValidation());
					Assert.True(settings.CheckPassword("vecchia"));
					Box(form, 1).Text = "nuova";
					form.DoValidation();
				}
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
					form.Controls.OfType<RadioButton>().First().Checked = true;
					Assert.True(form.DoValidation());
				}
				Assert.True(check.Activated);
				Assert.Equal(8, check.CustomHours);
				Assert.InRange(check.Date, DateTime.Now.AddHours(7.9), DateTime.Now.AddHours(8));
			}
		}
	}
}
