using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace Tortavo.Tests
{
	// The installer custom action, run by its host, Mono's installutil, with the CE Application
	// Manager stand-in registered under App Paths.
	public class InstallerTests
	{
		static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
		static readonly string ManagerLog = Path.Combine(Bin, "CEAppMgr.log");
		static readonly string InstallLog = Path.Combine(Bin, "TortavoInstallLog.log");

		static void RegisterManager()
		{
			// The manager is registered before installutil runs, so the custom action can reach it
			// through App Paths.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(
				@"Software\Microsoft\Windows\CurrentVersion\App Paths\CEAppMgr.exe"))
				key.SetValue("", Path.Combine(Bin, "CEAppMgr.exe"));
		}

		static void InstallUtil(string args)
		{
			var start = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe " + args + " CustomInstaller.dll");
			start.WorkingDirectory = Bin;
			start.UseShellExecute = false;
			using (Process run = Process.Start(start))
				Assert.True(run.WaitForExit(60000));
		}

		static string WaitForManager()
		{
			// Waits up to 200 × 100 ms = 20 s for the manager to write its log.
			for (int i = 0; i < 200 && !File.Exists(ManagerLog); i++)
				Thread.Sleep(100);
			// The log can exist before the manager has finished writing it.
			Thread.Sleep(200);
			return File.ReadAllText(ManagerLog);
		}

		[Fact]
		public void InstallHandsSetupIniToTheManagerAndUninstallOpensItBare()
		{
			RegisterManager();
			// Old logs are removed so the asserts read only this run.
			File.Delete(ManagerLog);
			File.Delete(InstallLog);

			InstallUtil("");
			string report = WaitForManager();
			Assert.Contains("setup file " + Path.Combine(Bin, "Setup.ini"), report);
			Assert.Contains("would install Tortavo Remote: TalvaTia.PPC.ARM.CAB", report);

			// Removed again so the uninstall wait cannot read the install's report.
			File.Delete(ManagerLog);
			InstallUtil("/u");
			Assert.Contains("opened with no setup file", WaitForManager());

			string log = File.ReadAllText(InstallLog);
			Assert.Contains("Installpath=" + Path.Combine(Bin, "Setup.ini"), log);
			Assert.Contains("Uninstall", log);
		}
	}
}
