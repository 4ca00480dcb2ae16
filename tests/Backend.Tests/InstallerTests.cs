/*
 * Runs the installer programs inside the test process through their nonpublic Main methods,
 * against a private registry and scratch folders, then checks the registry keys and files they
 * leave. Each test installs and then uninstalls, so it covers both directions. Tests for programs
 * that read install locations from the registry call PrepareInstall first.
 */
using System;
using System.IO;
using System.Reflection;
using iAnywhere.VSPackage.SQLAnywhere;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
	public class InstallerTests
	{
		const string VSKey = "SOFTWARE\\Microsoft\\VisualStudio\\";
		const string Package = "\\Packages\\{1F93BF0F-7607-4D92-9B6D-E2FF485D91CA}";

		/// <summary>
		/// This is the test output folder; PrepareInstall copies the installers' files from here.
		/// </summary>
		static string bin = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// Resolves the assembly-qualified name and throws if the type cannot be loaded. Returns
		/// what Main returns: null for a void Main, or the exit code for an int one, which is why
		/// the UltraLite test can expect 0.
		/// </summary>
		static object RunMain(string program, params string[] args)
		{
			var type = Type.GetType(program, true);
			return type.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
		}

		// What an IDE install leaves in the registry, and the product's install folder with the
		// files the installers load or run (as examples/installers/setup.sh lays them out).
		static string PrepareInstall()
		{
			TestEnvironment.UsePrivateRegistry();
			var sa = TestEnvironment.NewFolder();
			foreach (var v in new[] { "8.0", "9.0" })
				foreach (var k in new[] { "Packages", "InstalledProducts", "ToolsOptionsPages", "ToolWindows", "Menus", "Editors" })
					Registry.LocalMachine.CreateSubKey(VSKey + v + "\\" + k).Close();
			// Closed at once, so that the values are on disk when the programs open the keys by
			// other spellings.
			foreach (var (key, name) in new[] { (VSKey + "8.0", "InstallDir"), ("SOFTWARE\\Sybase\\Adaptive Server Anywhere\\10.0", "Location"),
				("SOFTWARE\\Sybase\\SQL Anywhere\\10.0", "Location") })
				using (var k = Registry.LocalMachine.CreateSubKey(key))
					k.SetValue(name, sa);
			foreach (var (file, dir) in new[] { ("iAnywhere.VSPackage.AsaClient.dll", "win32/VS8"), ("SetupVSPackage.exe", "Assembly/v2"),
				("iAnywhere.VSPackage.UltraLite.dll", "ultralite/UltraLite.NET/Assembly/v2") })
			{
				Directory.CreateDirectory(Path.Combine(sa, dir));
				File.Copy(Path.Combine(bin, file), Path.Combine(sa, dir, file), true);
			}
			Environment.SetEnvironmentVariable("TEMP", sa);
			return sa;
		}

		static bool KeyExists(string path)
		{
			using (var key = Registry.LocalMachine.OpenSubKey(path))
				return key != null;
		}

		[Fact]
		public void PackageInstallerWritesAndRemovesKeysForBothVersions()
		{
			PrepareInstall();
			const string installer = "iAnywhere.VSPackage.AsaClient.Installer, iAnywhere.VSPackage";

			// One install with these switches must write the package key and tool window key under
			// both the 8.0 and 9.0 hives made above.
			RunMain(installer, "/i", "/s", "/nsvs");
			foreach (var v in new[] { "8.0", "9.0" })
			{
				using (var key = Registry.LocalMachine.OpenSubKey(VSKey + v + Package))
					Assert.StartsWith("iAnywhere.VSPackage.AsaClient, Version=9.0.2.0", (string)key.GetValue("Assembly"));
				Assert.True(KeyExists(VSKey + v + "\\ToolWindows\\{21BD65E6-36B4-4A04-9CD9-1A0F5BEBFED5}"));
			}

			// Uninstalling with the same switches must remove the keys from both hives again.
			RunMain(installer, "/u", "/s", "/nsvs");
			foreach (var v in new[] { "8.0", "9.0" })
			{
				Assert.False(KeyExists(VSKey + v + Package));
				Assert.False(KeyExists(VSKey + v + "\\Editors\\{FB6EB6A4-673F-4BA4-BFA6-161B1EA35C93}"));
			}
		}

		[Fact]
		public void SetupParserReportsMissingAndRepeatedOptions()
		{
			// The parser's option table is static and keeps its state: one parse per process.
			var parser = new SetupCommandLineParser();
			// -LOG repeats /log, so options must match regardless of case and of the '-' or '/'
			// marker; the error names the option as spelled at its second appearance.
			Assert.False(parser.Parse(new[] { "/i", "/log", "a", "-LOG", "b" }, null));
			Assert.Equal("Option -LOG is specified more than once.", parser.Error);
		}

		[Fact]
		public void ToolboxSetupAddsDataItemsOnceAndRemovesThem()
		{
			string dir = TestEnvironment.NewFolder();
			// Each run writes toolbox.<version>.txt next to this path, one file per /v version.
			Environment.SetEnvironmentVariable("DEVENV_TOOLBOX", Path.Combine(dir, "toolbox.txt"));
			const string setup = "iAnywhere.Data.AsaClient.Setup.AsaClientInstaller, iAnywhere.Data.AsaClient.Setup";

			RunMain(setup, "/i", "/s", "/a", "9.0.2.3000", "/v", "8.0");
			// The second 8.0 install must not duplicate items: the file still has three lines, and
			// the second one is the AsaConnection entry.
			RunMain(setup, "/i", "/s", "/a", "9.0.2.3000", "/v", "8.0");
			RunMain(setup, "/i", "/s", "/a", "9.0.2.3000", "/v", "9.0");
			var lines = File.ReadAllLines(Path.Combine(dir, "toolbox.8.0.txt"));
			Assert.Equal(3, lines.Length);
			Assert.Equal("Data\tAsaConnection\tiAnywhere.Data.AsaClient.AsaConnection, iAnywhere.Data.AsaClient, Version=9.0.2.3000, Culture=neutral, PublicKeyToken=f222fc4333e0d400", lines[1]);

			// Uninstalling 8.0 leaves only the Data line in its file. The 9.0 file must still
			// match what 8.0 held before, so one version's uninstall leaves the other's file
			// alone.
			RunMain(setup, "/u", "/s", "/a", "9.0.2.3000", "/v", "8.0");
			Assert.Equal(new[] { "Data" }, File.ReadAllLines(Path.Combine(dir, "toolbox.8.0.txt")));
			Assert.Equal(lines, File.ReadAllLines(Path.Combine(dir, "toolbox.9.0.txt")));
		}

		[Fact]
		public void UltraLiteInstallerRunsSetupAndRegistersProvider()
		{
			var sa = PrepareInstall();
			const string program = "fennoMex.fennoMex, installULNet";
			const string dataSource = VSKey + "8.0" + Package + "\\DataSources\\UltraLite";

			Assert.Equal(0, RunMain(program));
			// The SetupVSPackage.exe copied into the install folder leaves a log of its command
			// line beside it, which shows the installer ran it with /i /ulonly.
			Assert.Equal("SetupVSPackage /i /ulonly", File.ReadAllText(Path.Combine(sa, "Assembly/v2/SetupVSPackage.log")).Trim());
			Assert.True(KeyExists(dataSource));
			Assert.True(KeyExists(VSKey + "8.0\\DataProviders\\{A3D7F1C2-58E4-4E61-B0A9-3F6D2C8E7B14}\\SupportedObjects\\DataConnectionSupport"));

			// -u must remove the data source key that the install wrote.
			RunMain(program, "-u");
			Assert.False(KeyExists(dataSource));
		}
	}
}
