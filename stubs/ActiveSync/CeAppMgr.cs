// Stand-in for ActiveSync, the desktop side of the handheld (another program, not rebuilt): its
// registry keys in Mono's registry and its application manager, CEAPPMGR.EXE.
//   CeAppMgr.exe --register <InstalledDir>   sets InstalledDir, and this program as CEAPPMGR.EXE
//   CeAppMgr.exe --unregister                removes both keys, as when ActiveSync is not there
//   CeAppMgr.exe <Setup.ini>                 records the Setup.ini it is given, with its text, in
//                                            ceappmgr.log beside this program
using System;
using System.IO;
using Microsoft.Win32;

namespace CeAppMgr
{
	public static class Program
	{
		public const string ActiveSyncKey = @"SOFTWARE\Microsoft\Windows CE Services";
		public const string AppManagerKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE";

		public static void Main(string[] args)
		{
			string self = typeof(Program).Assembly.Location;
			if (args.Length == 2 && args[0] == "--register")
			{
				using (RegistryKey activeSync = Registry.LocalMachine.CreateSubKey(ActiveSyncKey))
					activeSync.SetValue("InstalledDir", args[1]);
				using (RegistryKey appManager = Registry.LocalMachine.CreateSubKey(AppManagerKey))
					appManager.SetValue(null, self);
			}
			else if (args.Length == 1 && args[0] == "--unregister")
			{
				Registry.LocalMachine.DeleteSubKeyTree(ActiveSyncKey, false);
				Registry.LocalMachine.DeleteSubKeyTree(AppManagerKey, false);
			}
			else if (args.Length == 1)
			{
				string text = File.Exists(args[0]) ? File.ReadAllText(args[0]) : "(missing)";
				File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "ceappmgr.log"), args[0] + Environment.NewLine + text + Environment.NewLine);
			}
			else
			{
				Console.WriteLine("usage: CeAppMgr.exe --register <InstalledDir> | --unregister | <Setup.ini>");
			}
		}
	}
}
