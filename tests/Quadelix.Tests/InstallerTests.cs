/*
 * Runs the installer through InstallHost.exe in a child mono process and checks its output, exit
 * code and copied files. CeAppMgr.exe registers or unregisters the sync folder in a registry kept
 * under the test's own folder, and its log shows whether the installer started it. Each test gets
 * its own folder, deleted in Dispose, holding the working folder with the staged setup files, the
 * registry and the sync target.
 */
using System;
using System.Diagnostics;
using System.IO;
using Mono.Unix;
using Xunit;

namespace Quadelix.Tests
{
	/// <summary>
	/// The installer run by the example host, with the ActiveSync stand-in's keys in a registry of
	/// the test's own (MONO_REGISTRY_PATH), from a working folder holding TEMP_PATH as the code
	/// names it: a folder called c:\TEMP\Quadelix.
	/// </summary>
	public class InstallerTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets a unique folder.
		/// </summary>
		readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid().ToString("N"))).FullName;
		readonly string work, installed, log;

		public InstallerTests()
		{
			work = Directory.CreateDirectory(Path.Combine(folder, "work")).FullName;
			// The names with backslashes are made and read through Mono.Unix, since this test runs
			// with MONO_IOMAP, which turns them into folders.
			UnixDirectoryInfo staged = new UnixDirectoryInfo(Path.Combine(work, @"c:\TEMP\Quadelix"));
			staged.Create();
			// These two files are what the installer copies; their contents are compared after
			// install.
			Write(Path.Combine(staged.FullName, "Setup.ini"), "[CEAppManager]\nComponent = Quadelix\n");
			Write(Path.Combine(staged.FullName, "Quadelix.cab"), "cab");
			// The target's name holds a backslash, so it is checked through Mono.Unix like the
			// staged folder.
			installed = Path.Combine(folder, "sync") + @"\Quadelix";
			log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ceappmgr.log");
			// The log sits beside the test binaries and outlives a test, so it is removed before
			// each one.
			File.Delete(log);
		}

		public void Dispose()
		{
			new UnixDirectoryInfo(folder).Delete(true);
		}

		static void Write(string path, string text)
		{
			using (StreamWriter writer = new StreamWriter(new UnixFileInfo(path).Create()))
				writer.Write(text);
		}

		static string Read(string path)
		{
			using (StreamReader reader = new StreamReader(new UnixFileInfo(path).OpenRead()))
				return reader.ReadToEnd();
		}

		static bool Exists(string path)
		{
			return new UnixDirectoryInfo(path).Exists;
		}

		string Run(string program, string arguments, int exitCode = 0)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program) + " " + arguments)
			{
				WorkingDirectory = work,
				UseShellExecute = false,
				RedirectStandardOutput = true
			};
			// Every child process uses the test's own registry.
			start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(folder, "registry");
			// Without MONO_IOMAP the child does not turn backslash names into folders.
			start.EnvironmentVariables.Remove("MONO_IOMAP");
			using (Process process = Process.Start(start))
			{
				// Output is read to its end before waiting, so a full pipe cannot block the child.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				// When the exit code differs, the child's output becomes the failure message.
				Assert.True(exitCode == process.ExitCode, output);
				return output;
			}
		}

		[Fact]
		public void InstallCopiesTheFilesAndStartsTheApplicationManager()
		{
			Run("CeAppMgr.exe", "--register " + Path.Combine(folder, "sync"));
			Assert.Equal("install done\n", Run("InstallHost.exe", "install"));

			Assert.Equal("cab", Read(Path.Combine(installed, "Quadelix.cab")));
			// Another test's application manager, started before this test, may still write to the log.
			string started = Path.Combine(installed, "Setup.ini") + "\n[CEAppManager]\nComponent = Quadelix\n\n";
			// Waits up to 20 seconds for the application manager to log the copied Setup.ini's
			// path followed by its contents.
			for (DateTime end = DateTime.Now.AddSeconds(20); !(File.Exists(log) && File.ReadAllText(log).Contains(started)) && DateTime.Now < end; )
				System.Threading.Thread.Sleep(100);
			Assert.Contains(started, File.ReadAllText(log));
		}

		[Fact]
		public void InstallWithoutTheApplicationManagerCopiesTheFilesOnly()
		{
			Run("CeAppMgr.exe", "--register " + Path.Combine(folder, "sync"));
			// Removing the application manager's App Paths key keeps the registration but leaves
			// nothing to start.
			Directory.Delete(Path.Combine(folder, "registry", "LocalMachine", "software", "microsoft", "windows", "currentversion", "app paths", "ceappmgr.exe"), true);
			Assert.Equal("install done\n", Run("InstallHost.exe", "install"));
			Assert.Equal("cab", Read(Path.Combine(installed, "Quadelix.cab")));
		}

		[Fact]
		public void InstallWithoutActiveSyncFails()
		{
			// Removes the registration, so install ends with exit code 1 and copies nothing.
			Run("CeAppMgr.exe", "--unregister");
			Assert.Equal("install failed: ActiveSync is not installed.\n", Run("InstallHost.exe", "install", 1));
			Assert.False(Exists(installed));
		}

		[Fact]
		public void UninstallAndRollbackRemoveTheFolder()
		{
			Run("CeAppMgr.exe", "--register " + Path.Combine(folder, "sync"));
			Run("InstallHost.exe", "install");
			Run("InstallHost.exe", "uninstall");
			Assert.False(Exists(installed));

			// A second install followed by rollback removes the folder too.
			Run("InstallHost.exe", "install");
			Run("InstallHost.exe", "rollback");
			Assert.False(Exists(installed));
		}
	}
}
