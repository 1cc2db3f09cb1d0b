using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace SolnoRa.LiveUpdate.Tests
{
	/// <summary>
	/// The tray manager (002, SeaLuManager.exe) run as its users run it: one copy at a time, found
	/// through its IPC pipe, which under Mono lies in the temp folder (each test has its own).
	/// </summary>
	public class TrayTests : IDisposable
	{
		#region Helpers

		private static readonly string Bin = Path.GetDirectoryName(typeof(TrayTests).Assembly.Location);
		private string _folder = Path.Combine(Path.GetTempPath(), "traytests-" + Guid.NewGuid().ToString("N"));

		public TrayTests()
		{
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			File.Delete(Path.Combine(Bin, "exit.command"));
			try { Directory.Delete(_folder, true); } catch { }
		}

		private Process SeaLuManager(string command)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "SeaLuManager.exe") + "\" " + command);
			info.UseShellExecute = false;
			info.EnvironmentVariables["TMPDIR"] = _folder;
			return Process.Start(info);
		}

		/// <summary>
		/// Starts the first copy and waits until its IPC server listens, runs the test, then kills
		/// the copy if it is still there.
		/// </summary>
		private void WithRunningCopy(string command, Action<Process> test)
		{
			Process tray = SeaLuManager(command);
			try
			{
				for (int i = 0; i < 200 && !File.Exists(Path.Combine(_folder, "CoreFxPipe_sealumanager")); i++)
					Thread.Sleep(100);
				Assert.False(tray.HasExited);
				test(tray);
			}
			finally
			{
				if (!tray.HasExited)
					tray.Kill();
			}
		}

		#endregion

		[Fact]
		public void SecondLaunchHandsOverToTheRunningCopy()
		{
			WithRunningCopy("/silent", tray =>
			{
				Process second = SeaLuManager("");
				Assert.True(second.WaitForExit(20000));
				Assert.False(tray.HasExited);
			});
		}

		/// <summary>
		/// The panel opened at start is modal: the running copy must still close.
		/// </summary>
		[Fact]
		public void ExitSwitchClosesTheRunningCopy()
		{
			WithRunningCopy("", tray =>
			{
				SeaLuManager("/exit").WaitForExit(20000);
				Assert.True(tray.WaitForExit(20000));
				Assert.Equal(0, tray.ExitCode);
			});
		}

		/// <summary>
		/// Without the panel the form closes by itself; its Closing must run once, not recurse.
		/// </summary>
		[Fact]
		public void ExitCommandFileClosesTheRunningCopy()
		{
			WithRunningCopy("/silent", tray =>
			{
				File.WriteAllText(Path.Combine(Bin, "exit.command"), "");
				Assert.True(tray.WaitForExit(20000));
				Assert.Equal(0, tray.ExitCode);
				Assert.False(File.Exists(Path.Combine(Bin, "exit.command")));
			});
		}
	}
}
