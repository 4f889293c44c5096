/*
 * Copies files staged in a fixed temp folder into a folder under the ActiveSync install directory
 * and then starts CEAPPMGR on the copied Setup.ini if its app path is registered. The RunInstaller
 * attribute lets installer tools run this class. Install, uninstall and rollback each rebuild the
 * target folder from the registry through one shared helper, so they all act on the same folder. A
 * missing ActiveSync registry key makes each of them throw.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace Quadelix.PDAInstaller
{
	[RunInstaller(true)]
	public class Installer : System.Configuration.Install.Installer
	{
		private const String CEAPPMGR_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE";
		private const String ACTIVESYNC_INSTALL_PATH = @"SOFTWARE\Microsoft\Windows CE Services";
		private const String INSTALLED_DIR = "InstalledDir";

		private const String CEAPPMGR_EXE_FILE = "CEAPPMGR.EXE";
		private const String CEAPPMGR_INI_FILE = "Setup.ini";

		private const String APP_SUBDIR = "\\Quadelix";

		private String TEMP_PATH = @"c:\TEMP\Quadelix";

		public Installer()
		{
			// The base class raises these events from its Install, Uninstall and Rollback methods,
			// so the handlers only run once they are attached here.
			this.BeforeInstall+=new InstallEventHandler(CustomInstaller_BeforeInstall);
			this.AfterInstall+=new InstallEventHandler(CustomInstaller_AfterInstall);
			this.BeforeUninstall+=new InstallEventHandler(CustomInstaller_BeforeUninstall);
			this.BeforeRollback +=new InstallEventHandler(Installer_BeforeRollback);
		}

		private void Installer_BeforeRollback(object sender, InstallEventArgs e)
		{
			String installPath = this.GetAppInstallDirectory();
			DirectoryInfo installDirectory = new DirectoryInfo(installPath);

			// Deleting recursively also removes the files BeforeInstall copied in.
			installDirectory.Delete(true);
		}


		private String GetAppInstallDirectory()
		{
			RegistryKey appKey = Registry.LocalMachine.OpenSubKey(ACTIVESYNC_INSTALL_PATH);
			
			if(appKey == null)
			{
				throw new Exception("ActiveSync is not installed.");
			}

			String installDir = (String)appKey.GetValue(INSTALLED_DIR);
			// The subdirectory constant starts with a backslash, so "C:\Sync" becomes
			// "C:\Sync\Quadelix".
			String installPath = installDir + APP_SUBDIR;
			appKey.Close();
			
			return installPath;
		}

		private void CustomInstaller_BeforeInstall	(object sender, InstallEventArgs e)
		{
			String installPath = this.GetAppInstallDirectory();
			System.IO.Directory.CreateDirectory(installPath);
			DirectoryInfo installDirectory = new DirectoryInfo(installPath);
			installDirectory.Attributes = FileAttributes.Normal;

			//copy media files
			String[] files = Directory.GetFiles(TEMP_PATH);
			
			foreach(String file in files)
			{
				// Overwriting lets a reinstall replace existing files. GetFiles lists only
				// top-level files, so subfolders of the temp folder are not copied.
				System.IO.File.Copy(file,Path.Combine(installPath,Path.GetFileName(file)),true);
			}

			//if we have a local copy of ActiveSync installed, then run it.
			RegistryKey cereg = Registry.LocalMachine.OpenSubKey(CEAPPMGR_PATH);
			if (cereg != null)
			{
				// The App Paths key's default value holds the executable's full path.
				String ceAppMgr = (String)cereg.GetValue(null);
				cereg.Close();

				// The quotes keep a path with spaces as one argument. Process.Start does not wait,
				// so installation goes on while the manager runs.
				Process.Start(ceAppMgr,"\"" + Path.Combine(installPath,CEAPPMGR_INI_FILE) + "\"");
			}

		}

		private void CustomInstaller_AfterInstall(object sender, InstallEventArgs e)
		{
			foreach(String file in Directory.GetFiles(TEMP_PATH))
			{
			}
		}
		
		private void CustomInstaller_BeforeUninstall(object sender, InstallEventArgs e)
		{
			String installPath = this.GetAppInstallDirectory();

			foreach(String file in Directory.GetFiles(installPath))
			{
				File.Delete(file);
			}

			// This non-recursive delete throws if the folder still holds subfolders, because the
			// loop above removes only files.
			Directory.Delete(installPath);			
		}

	}
}
