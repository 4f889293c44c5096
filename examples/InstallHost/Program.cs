using System;
using System.Collections;
using System.Reflection;

namespace InstallHost
{
	/// <summary>
	/// InstallHost.exe install | uninstall | rollback: creates the installer and raises the events
	/// of that step, before and after, as an install host (installutil, an MSI custom action) does.
	/// Mono's Installer.Install does not raise them itself.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string step = args.Length == 1 ? args[0] : "";
			if (step != "install" && step != "uninstall" && step != "rollback")
			{
				Console.WriteLine("usage: InstallHost.exe install | uninstall | rollback");
				return 2;
			}
			Quadelix.PDAInstaller.Installer installer = new Quadelix.PDAInstaller.Installer();
			string name = step == "install" ? "Install" : step == "uninstall" ? "Uninstall" : "Rollback";
			try
			{
				Raise(installer, "OnBefore" + name);
				Raise(installer, "OnAfter" + name);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(step + " failed: " + e.InnerException.Message);
				return 1;
			}
			Console.WriteLine(step + " done");
			return 0;
		}

		static void Raise(Quadelix.PDAInstaller.Installer installer, string method)
		{
			typeof(System.Configuration.Install.Installer).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(installer, new object[] { new Hashtable() });
		}
	}
}
