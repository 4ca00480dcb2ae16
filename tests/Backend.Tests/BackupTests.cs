/*
 * Checks that the Backup program copies Rentals.db and Rentals.log from the install directory into
 * a Temp folder under it, and that a later run overwrites those copies. The test points the
 * registry at a private location, stores the folder under the Install Directory value of the
 * RALNONO.Settings key, and runs the program's Main twice.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
	public class BackupTests
	{
		// Runs the program's own Main: the application framework opens the Backup form,
		// whose Load does the copy and closes it.
		static void RunBackup()
		{
			// Main is a static, non-public method of the MyApplication type inside the Backup
			// assembly, so it can only be found and called through reflection.
			var main = typeof(global::Backup.Backup).Assembly.GetType("Backup.My.MyApplication")
				.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
			main.Invoke(null, new object[] { new string[0] });
		}

		[Fact]
		public void FirstRunCreatesTempAndCopiesLaterRunReplacesCopies()
		{
			TestEnvironment.UsePrivateRegistry();
			var dir = TestEnvironment.NewFolder();
			File.WriteAllText(Path.Combine(dir, "Rentals.db"), "db 1");
			File.WriteAllText(Path.Combine(dir, "Rentals.log"), "log 1");
			using (var key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\RALNONO.Settings"))
				key.SetValue("Install Directory", dir);

			RunBackup();
			var temp = Path.Combine(dir, "Temp");
			Assert.Equal("db 1", File.ReadAllText(Path.Combine(temp, "Rentals.db")));
			Assert.Equal("log 1", File.ReadAllText(Path.Combine(temp, "Rentals.log")));

			File.WriteAllText(Path.Combine(dir, "Rentals.db"), "db 2");
			File.WriteAllText(Path.Combine(dir, "Rentals.log"), "log 2");
			// The old copy is made read-only, so the second run passes only if it can still
			// replace a read-only file.
			File.SetAttributes(Path.Combine(temp, "Rentals.db"), FileAttributes.ReadOnly);
			RunBackup();
			Assert.Equal("db 2", File.ReadAllText(Path.Combine(temp, "Rentals.db")));
			Assert.Equal("log 2", File.ReadAllText(Path.Combine(temp, "Rentals.log")));
		}
	}
}
