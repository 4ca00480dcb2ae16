using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Security;

namespace fennoMex
{
	/// <summary>
	/// Shared static state and helpers for the installer; subclasses read _doInstall and call the
	/// protected registry and path helpers.
	/// </summary>
	public class InstallerCommon
	{
		// This could have been __NAMEOF from RIO but I don't want to mess with another
		// project .. it doesn't build in VS8
		//
		public const string Version = "10.0.0.2465";

		private static bool  _verbose = false;
	    /// <summary>
	    /// True from the start, so time logging runs even without -x; LogTimeOn only sets it again.
	    /// </summary>
	    private static bool  _logTime = true;

		protected static bool   _doInstall = true; // true=install, false=uninstall
		
	    private const string c_guidPkg = "{1F93BF0F-7607-4D92-9B6D-E2FF485D91CA}";
	    private const string c_guidOptionsPageUltraLite = "{6C2935C0-1C83-48E6-AD9B-663F954CC7A5}";

	    /// <summary>
	    /// The {0} slot takes _vsVer, giving SOFTWARE\Microsoft\VisualStudio\8.0\ with a trailing
	    /// backslash.
	    /// </summary>
	    private const string c_LMVSKey = @"SOFTWARE\Microsoft\VisualStudio\{0}\";
	    static private string _vsVer = "8.0";
	    static private string _dirVer = "v2";
	    private const string c_sqlAnywhere = "SQL Anywhere";
	    private const string c_assemblyDll = "iAnywhere.VSPackage.UltraLite.DLL";

		static public void VerboseOn()
		{
			_verbose = true;
		}

		static public void Verbose( string s )
		{
			if ( _verbose )
				Console.WriteLine(s);
		}
		
		static public void LogTimeOn()
		{
			_logTime = true;
		}
		private static DateTime startTimer;
		private static DateTime timer;

		// When not verbose, then time logging goes to the logging file
		//
		private static StreamWriter _timeLog;

		static public void StartTime()
		{
			if ( _logTime )
			{

				// When verbose, timings go to the console and no log file is opened, so StopTime
				// must not close one in that case.
				if ( _verbose == false )
				{
					// Use the environment to get the temp directory
					//
					String temp = Environment.GetEnvironmentVariable("TEMP");
					if (temp == null)
					{
						temp = Environment.GetEnvironmentVariable("TMP");
						if (temp == null)
						{
							temp = Environment.GetEnvironmentVariable("TMPDIR");
						}
					}
					// An empty variable is treated like a missing one; a trailing backslash is
					// added so the file name can be appended directly, e.g. C:\Temp becomes
					// C:\Temp\installULNet.log.
					if (temp == null || temp.Length == 0)
					{
						temp = "C:\\";
					}
					else if (!temp.EndsWith("\\"))
					{
						temp += "\\";
					}

					// Overwrites any log left by an earlier run. StartTime must run before LogTime
					// or StopTime, or VerboseTime writes to a null writer when not verbose.
					_timeLog = new StreamWriter(temp + "installULNet.log");
					_timeLog.AutoFlush = true;
				}

				startTimer = DateTime.Now;
				timer      = startTimer;

				VerboseTime(timer.ToString());
			}
		}

		static public void StopTime()
		{
			if ( _logTime )
			{
				DateTime now = DateTime.Now;
                // Prints the last checkpoint time, not the current time, followed by the elapsed
                // time since StartTime.
                VerboseTime(timer.ToString() + " (Total=" + (now - startTimer).ToString() + ")");
				if (_verbose == false)
				{
					_timeLog.Close();
				}
			}
		}

		static public void LogTime( int id )
		{
			if ( _logTime )
			{
				DateTime now = DateTime.Now;

				// Reports time since the previous checkpoint, not since start; the id only labels
				// the line.
				VerboseTime("Time (" + id + "): " + (now - timer));

				timer   = now;
			}
		}

		static private void VerboseTime( string s )
		{
			if ( _verbose )
				Console.WriteLine(s);
			else if ( _logTime )
			    _timeLog.WriteLine(s);
		}


		/// <summary>
		/// Uses an adhoc technique to locate the ASA install path since all other products use
		/// an XML file that points to the ASA install path, ie... VSIntegration.xml
		/// 
		/// Since this path is expected to vary by service pack, we need to let this thing search for it and not
		/// be hard coded
		/// </summary>
		protected static string getASAPath()
		{
			RegistryKey rsk;
			String asaFolder;

			try 
			{
				rsk = Registry.LocalMachine;

				// Builds the key name "SQL Anywhere\10.0" from the numbers 10 and 0 joined by a
				// dot.
				rsk = rsk.OpenSubKey("SOFTWARE\\Sybase\\SQL Anywhere\\" + 10
														+"." + 0);

				if ( rsk == null )
				{
					Verbose("ERROR: Could not locate Adaptive Server Anywhere using registry!");
					return null;
				}

				// Get the default data source from the registry
				//
				String sql_location = rsk.GetValue("Location").ToString();

				asaFolder = sql_location;				
				return asaFolder;
			}
			catch (Exception ex)
			{
				Verbose("ERROR: Could not locate Adaptive Server Anywhere using registry!");
				throw ex;
			}
		}
		 /// <summary>
		/// Try getting the install path for the given version in the given registry key. 
		/// </summary>
		protected static string tryInstallPath(RegistryKey rk, string ver) {
			// Returns null for a missing key, a missing InstallDir or any exception, so callers
			// only test for null.
			RegistryKey rsk = null;
		    try {
				rsk = rk.OpenSubKey(ver);
				if (rsk != null) {
					Object dir = rsk.GetValue("InstallDir");
					if (dir!=null) {
						return dir.ToString();
					}
				}
				return null;
		    } catch (Exception) {}
			return null;
		}

		private static RegistryKey OpenLMVSKey() 
		{
			return Registry.LocalMachine.OpenSubKey(
				String.Format(c_LMVSKey,_vsVer), false
				);
		}

		/// <summary>
		/// Return the fully qualified assembly name of the Package,
		/// ie... Culture=neutral, Version=8.0.xx.yyyyy, PublicKeyToken=ff11483eb5a8c1a5
		/// </summary>
		private static string GetPackageFullName()
		{
			// Loading the DLL from disk is used only to read its full identity;
			// InvokePackageMethod then loads it again by that name.
			string assemFullName = getASAPath() + "\\ultralite\\UltraLite.NET\\Assembly\\" + _dirVer + "\\" + c_assemblyDll;
			Assembly assembly = Assembly.LoadFrom(assemFullName);
			return assembly.FullName;
		}


		private static void RunSetupVSPackage()
		{
			if ( _doInstall )
			{
				// If we are installing and not uninstalling, then we need to do a tiny bit of work to first 
				// register the UltraLite.NET package before manipulating the VSv8 registry keys. 
				// 
				String file = getASAPath() + @"\Assembly\" + _dirVer + @"\SetupVSPackage.exe";
				if (File.Exists(file))
				{
					Process myProcess = new Process();
					myProcess.StartInfo.FileName = file;
					myProcess.StartInfo.CreateNoWindow = true; 
					myProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					myProcess.StartInfo.Arguments = "/i /ulonly";
					myProcess.Start();
					// Blocks until the setup tool exits, so the package is registered before its
					// registry methods are invoked.
					myProcess.WaitForExit();
				}
			}
		}

		private static void CheckSAVSPackage()
		{
			Verbose("Checking for UL-only install");
			bool doSetup = true;
			RegistryKey localMachineKey = OpenLMVSKey();
			// Throws if the VS 8.0 key or its Packages subkey is missing, since OpenSubKey returns
			// null there.
			var rkSAPackage = localMachineKey.OpenSubKey("Packages").OpenSubKey(c_guidPkg);
			if(rkSAPackage != null)
			{
				object assemblyName = rkSAPackage.GetValue("Assembly");
				if (assemblyName != null)
					if (((string)assemblyName).IndexOf(Version) != -1)
						doSetup = false;
			}
			if( doSetup )
			{
				Verbose("Yes UL-only install, so run SetupVSPackage.exe");
				RunSetupVSPackage(); 
				Verbose("Completed SetupVSPackage.exe");
			}
			else
				Verbose("Not UL-only install, so unnecessary to run SetupVSPackage.exe");
		}

		private static void InvokePackageMethod(string methodName)
		{
			// Loading the UltraLite.NET package assembly using its full name (includes Version and PublicKeyToken),
			// allows us to call code in an unambiguous way, since our UltraLite Package shares the same namespaces as SQLA.  
			// It also means we don't need to hardcode paths, etc because the Load will utilize the standard assembly 
			// load mechanisms.
			// 
			Assembly assemblyPackage = Assembly.Load(GetPackageFullName());
			Type t = assemblyPackage.GetType("iAnywhere.VSPackage.UltraLite.Resource");
			// Calls a non-public static parameterless method by name; a missing type makes t null
			// and this throws.
			t.InvokeMember(methodName, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Static, null, null, null);
		}

		protected static void CreateRegistryKeys()
		{
			// Must run first so the package assembly is registered before its methods are loaded
			// and invoked.
			CheckSAVSPackage();

			Verbose("Adding UL Explorer to registry" );
			try
			{
				InvokePackageMethod("CreateRegistryKeys");
			}
			catch( Exception ex )
			{
				// A failure here is shown but not rethrown, so Go still reports completion.
				System.Windows.Forms.MessageBox.Show( ex.ToString() );
			}
			Verbose("Added UL Explorer to registry" );
		}

		protected static void DeleteRegistryKeys()
		{
			Verbose("Deleting UL Explorer from registry" );
			// No catch here: a failure propagates to Go, which shows the generic failure message.
			InvokePackageMethod("DeleteRegistryKeys");
			Verbose("Deleted UL Explorer from registry" );
		}
	}
}
