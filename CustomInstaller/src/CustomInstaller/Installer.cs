/*
 * Hooks this installer's after-install and after-uninstall events so that each one launches the
 * program registered under App Paths for CEAppMgr.exe. After install it passes the path of
 * Setup.ini beside this assembly, and after uninstall it passes no argument. Exceptions in either
 * handler are logged and swallowed.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using ErrorLogger.Utility;
using Microsoft.Win32;

namespace CustomInstaller
{
	/// <summary>
	/// RunInstaller(true) lets installer tools find and run this class.
	/// </summary>
	[RunInstaller(true)]
	public class Installer : System.Configuration.Install.Installer
	{
		private System.ComponentModel.Container components = null;

		public Installer()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.AfterUninstall += new InstallEventHandler( Installer_AfterUninstall );
			this.AfterInstall += new InstallEventHandler(Installer_AfterInstall);
		}

		private void Installer_AfterInstall(object sender, InstallEventArgs e)
		{
			try 
			{
				// Setup.ini must sit beside this assembly, so C:\App\CustomInstaller.dll gives
				// C:\App\Setup.ini.
				string installPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Setup.ini");
				ErrorLog.Log("Installpath=" + installPath);
				RunAppManager(installPath);
			}
            catch (System.Exception ex)
            {
				ErrorLog.Log(ex.Message);
				return;
			}
		}

		private void Installer_AfterUninstall(object sender, InstallEventArgs e)
		{
			try
			{
				ErrorLog.Log("Uninstall");
				RunAppManager(null);
			}
			catch (System.Exception ex)
			{
				ErrorLog.Log(ex.Message);
				return;
			}
		}

		/// <summary>
		/// A null arg gives an empty argument string; otherwise arg is wrapped in double quotes so
		/// a path with spaces stays one argument.
		/// </summary>
		private void RunAppManager(string arg)
		{
			RegistryKey regkey = Registry.LocalMachine.OpenSubKey(
				@"Software\Microsoft\Windows\CurrentVersion\App Paths\CEAppMgr.exe");
			// The key's default value holds the executable path; a missing key or non-string value
			// leaves ceappmgr null.
			string ceappmgr = regkey == null ? null : regkey.GetValue("") as string;
			if (regkey != null)
				regkey.Close();
			if (ceappmgr != null)
				System.Diagnostics.Process.Start(
					// The file name is passed as it is: quotes would become part of the name.
					ceappmgr,
					// Add the user-supplied argument, if present.
					arg == null ? "" : String.Format("\"{0}\"", arg));
			else
				System.Windows.Forms.MessageBox.Show("Could not launch the WinCE Application Manager.");
		}
	}
}
