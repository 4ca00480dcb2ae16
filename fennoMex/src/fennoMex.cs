/*
 * Main turns dash options into the shared InstallerCommon state (uninstall, verbose, time
 * logging), brackets the VS2005 integration with StartTime and StopTime, and returns 0 or 1 as the
 * process exit code. The remaining methods drive a Visual Studio 7.x automation object:
 * getInstallPath and getCmpFrmWrkPath find directories in the registry, RemoveDesigner and
 * RemoveToolBoxItems clear old files and toolbox entries, and InstallDesigner and AddToolBoxTab
 * copy the .NET CF designer and fill the UltraLite toolbox tabs. DoInstall runs the cleanup first,
 * then the copy and tab work only when installing. CreateLatestDte picks a version-specific ProgID
 * only after getInstallPath has set vsVersion.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;
namespace fennoMex
{
	public class fennoMex
		:
		InstallerCommon
	{
		/// <summary>
		/// Set by getInstallPath to "7.1" or "7"; when null or empty, CreateLatestDte uses the
		/// version-independent "VisualStudio.DTE".
		/// </summary>
		private static string vsVersion;

		/// <summary>
		/// addItemToTab appends this to the type name so that the toolbox resolves the component
		/// from this exact strong-named assembly.
		/// </summary>
		public const string AssemblyName = "iAnywhere.Data.UltraLite, Version=10.0.0.2465, Culture=neutral, PublicKeyToken=ff11483eb5a8c1a5";

		public const string DesignerDllSrcName = "iAnywhere.Data.UltraLiteDesigner.dll";
		public const string DesignerDllDstName = "iAnywhere.Data.UltraLiteDesigner10.dll";
		/// <summary>
		/// RemoveDesigner deletes each of these from the designer directory, including
		/// DesignerDllDstName, so a reinstall always copies the designer afresh.
		/// </summary>
		public static string[] OldDesignerNames = new String[] 
			{
				"iAnywhere.UltraLiteDesigner.dll", 
				"iAnywhere.Data.UltraLiteDesigner.dll",
				"iAnywhere.Data.UltraLiteDesigner10.dll"  // in case shipped pre-release designer DLL
			};

		/// <summary>
		/// Heading text and message box caption; -u switches it to the uninstaller name.
		/// </summary>
		private static string   _name = "UltraLite.NET 10 Installer";

		/// <summary>
		/// Only toolbox items with exactly these names are deleted by removeItemsFromTab; other
		/// items stay in the tab.
		/// </summary>
		private static string[] ItemsToRemove = new String[] 
			{
				"ULConnectionParms", "DatabaseNameParms", "ConnectionParms", "CreateParms", "SchemaParms"
			};

		public const int S_OK       =  0;
		public const int S_ERROR    =  1;


		[STAThread]
		static int Main(string[] args)
		{
			// Letters after one dash can be combined, so "-uv" sets both uninstall and verbose;
			// null or empty arguments are skipped.
			foreach(string arg in args) 
			{
				if (arg != null)
				{
					int len = arg.Length;
					if (len > 0)
					{
						if ( arg[0] == '-' && len > 1 )
						{
							// Options take effect in order, so the Verbose error for a bad letter
							// prints only if -v came earlier.
							for ( int i = 1; i < len; ++i )
							{
								switch ( arg[i] )
								{
									case 'u':
									case 'U':
										_doInstall = false;
										_name = "UltraLite.NET 10 Uninstaller";
										break;

									case 'x':
									case 'X':
										LogTimeOn();
										break;

									case 'v':
									case 'V':
										VerboseOn();
										break;

									// Help returns at once, so any later options are ignored and
									// nothing is installed.
									case 'h':
									case 'H':
									case '?':
										Console.WriteLine();
										Console.WriteLine("Usage:");
										Console.WriteLine("    installULNet [-vuh?]");

										Console.WriteLine("where");
										Console.WriteLine("    -v requests verbose output");
										Console.WriteLine("    -u reuests uninstall");
										Console.WriteLine("    -h or -? outputs this usage message");
										Console.WriteLine();

										Console.WriteLine("Installs or uninstalls Visual Studio integration for UltraLite.NET");
										Console.WriteLine();
									
										return S_OK;

									default:

										Verbose( "Unrecognized option: " + arg[i] ); 
										return S_ERROR;
								}
							}
						}
						else
						{
							// A lone "-" or an argument without a leading dash rejects the whole
							// command line.
							Verbose( "Invalid Argument: \"" + arg + "\"" );
							return S_ERROR;
						}
					}
				}
			}
			Verbose("");
			Verbose(_name);
			// Underlines the title with one '=' per character of the name: 26 for "UltraLite.NET
			// 10 Installer" and 28 for the uninstaller name.
			Verbose("===========================================================".Substring(0, _name.Length));
			// When not verbose, this opens the log file that StopTime closes, so the two calls
			// stay paired.
			StartTime();
			// Starts at 1 and is set to 0 only once Go completes.
			int ret = 1;
			EnvDTE.DTE dte = null;

			try 
			{
				// Go catches its own exceptions, so this path normally reports success; the catch
				// handles anything that still escapes.
				VS2005DesignerInstall.Go();
				ret = S_OK;
				LogTime(406);
			}
			catch (Exception ex) 
			{
				ret = 1;
				MessageBox.Show("Exception: " + ex.Message, _name);
			} 
			finally 
			{
				// Quits the Visual Studio automation instance whenever dte holds one.
				if (dte != null)
					dte.Quit();
			}

			StopTime();
			Verbose("");
			Verbose(_name + " - Done");
			Verbose("");
			return ret;
		}

		// Returns the number of errors encountered when installing your designer.
		//
		private static int DoInstall(string asaPath, string cmpFrmWrkPath, EnvDTE.DTE dte)
		{
			int retCode = 1;	// 0 is success, anything else is some sort of FAIL

			LogTime(449);
			// Cleanup runs on both install and uninstall, so an install first clears what an
			// earlier one left behind.
			RemoveDesigner(cmpFrmWrkPath);
			LogTime(452);
			RemoveToolBoxItems(dte, _doInstall);

			if ( _doInstall )
			{
				Verbose("");

				try		// Only impact from broken .NET CF Designer is that we can't install .NET CF compatibility
				{
					LogTime(463);
					// Returns null when either path is null, and AddToolBoxTab then leaves the CF
					// tab alone.
					string installedDesigner = InstallDesigner( asaPath, cmpFrmWrkPath );
					LogTime(467);
					retCode = AddToolBoxTab(dte, installedDesigner);
				}
				catch( Exception )
				{
					// A failed copy or tab update gives 1, while uninstall keeps the initial 1.
					retCode = 1;
					Verbose("Could not integrate with .NET Compact Framework 1.0.5000");
				}
			}
			return retCode;
		}

		private static EnvDTE.DTE CreateLatestDte() 
		{
			String dteProgId = "VisualStudio.DTE";
			try 
			{	
				// For example, "7.1" gives "VisualStudio.DTE.7.1" and "7" gives
				// "VisualStudio.DTE.7".
				if (vsVersion != null && vsVersion.Length > 0)
				{
					dteProgId = dteProgId + "." + vsVersion; 
				}
				System.Type t = Type.GetTypeFromProgID(dteProgId);
				// Starts a new Visual Studio COM instance; an unregistered ProgID makes
				// GetTypeFromProgID return null, CreateInstance then throws, and the error is
				// logged and rethrown.
				EnvDTE.DTE dte = (EnvDTE.DTE) Activator.CreateInstance(t);
				return dte;
			} 
			catch ( Exception ex) 
			{
				Verbose("ERROR: Could not access " + dteProgId + " !");
				throw ex;
			}
		}
		

		/// <summary>
		/// Uses an adhoc technique to locate the install path for the .NET CF designer
		/// </summary>
		private static string getCmpFrmWrkPath()
		{
			RegistryKey rsk;
			try 
			{
				rsk = Registry.LocalMachine;
				rsk = rsk.OpenSubKey(@"SOFTWARE\Microsoft\.NETCompactFramework", /* writeable */ false);

				if ( rsk == null )
				{
					Verbose("ERROR: Could not locate .NET Compact Framework v1.0 using registry!");
					return null;
				}
				// A missing sdkInstallRoot value makes ToString throw, and the catch below turns
				// that into a null return.
				string designerPath = rsk.GetValue("sdkInstallRoot").ToString();
				if (designerPath != null)
				{
					// For example, root "C:\SDK" becomes "C:\SDK\v1.0.5000\Windows CE\Designer\";
					// Path.Combine adds the separator only when the root lacks one.
					designerPath = Path.Combine(designerPath, @"v1.0.5000\Windows CE\Designer\");
				}
				return designerPath;
			}
			catch (Exception) 
			{
				Verbose("ERROR: Could not locate .NET Compact Framework v1.0 using registry!");
				return null;
			}
		}

		private static void RemoveDesigner( String cmpFrmWrkPath )
		{
			if ( cmpFrmWrkPath != null )
			{
				// Files that don't exist are skipped, and a failed delete is logged without
				// stopping the rest.
				foreach ( string oldDesignerName in OldDesignerNames )
				{
					string filePath = Path.Combine(cmpFrmWrkPath, oldDesignerName);
					if (File.Exists(filePath))
					{
						Verbose("Removing " + filePath);
						try
						{
							File.Delete(filePath);
						}
						catch (Exception)
						{
							Verbose("ERROR: Unable to remove file!");
						}
					}
				}
			}
		}

		
		private static string InstallDesigner( string asaPath, string cmpFrmWrkPath )
		{
			if ( cmpFrmWrkPath != null && asaPath != null )
			{
				string srcDLLpath = Path.Combine(asaPath,@"ultralite\UltraLite.NET\ce\Assembly\v1\utils\iAnywhere.Data.UltraLiteDesigner.dll");
				string dstDLLpath = Path.Combine(cmpFrmWrkPath, DesignerDllDstName);

				Verbose("Copying " + srcDLLpath + " -> " + dstDLLpath);
				// Overwrites any existing file; a copy failure propagates to the catch in
				// DoInstall.
				File.Copy(srcDLLpath, dstDLLpath, true);
				return dstDLLpath;
			}
			return null;
		}

		private static void RemoveToolBoxItems( EnvDTE.DTE env, bool keepTabs )
		{
			bool foundCF = false;
			bool foundNormal = false;

			EnvDTE.Window window = env.Windows.Item( EnvDTE.Constants.vsWindowKindToolbox );

			EnvDTE.ToolBox toolbox = (EnvDTE.ToolBox) window.Object;

			EnvDTE.ToolBoxTabs tabs = toolbox.ToolBoxTabs;

			EnvDTE.ToolBoxTab foundNormalTab = null;
			EnvDTE.ToolBoxTab foundCETab = null;

			// Both tabs are cleaned in one pass, and the loop stops early once each has been seen.
			foreach( EnvDTE.ToolBoxTab curTab in tabs )
			{
				if ( curTab.Name == "UltraLite.NET CF" )
				{
					Verbose("Cleaning UltraLite.NET CF Toolbox Tab");
					removeItemsFromTab(env, curTab);
					foundCETab = curTab;
					foundCF    = true;
				}
				if ( curTab.Name == "UltraLite.NET" )
				{
					Verbose("Cleaning UltraLite.NET Toolbox Tab");
					removeItemsFromTab(env, curTab);
					foundNormalTab = curTab;
					foundNormal    = true;
				}
				if ( foundNormal && foundCF )
					break;
			}

			// A tab left with zero or one item after cleaning is deleted; a tab holding more is
			// kept.
			if ( foundNormalTab != null && foundNormalTab.ToolBoxItems.Count <= 1)
			{
				Verbose("Removing UltraLite.NET Toolbox tab");
				foundNormalTab.Delete();
			}

			if ( foundCETab != null && foundCETab.ToolBoxItems.Count <= 1)
			{
				Verbose("Removing UltraLite.NET CF Toolbox tab");
				foundCETab.Delete();
			}
			
		}

		private static bool removeItemsFromTab( EnvDTE.DTE env, EnvDTE.ToolBoxTab curTab )
		{
			int count = curTab.ToolBoxItems.Count;
			if ( count == 0 )
				return true;	// Done, it's empty!

			// Matches are gathered first and deleted in a second pass so the collection isn't
			// changed while it is enumerated; the array is sized to the item count, the most that
			// can match.
			EnvDTE.ToolBoxItem[]  deleteTbis = new EnvDTE.ToolBoxItem[count];
			int deleteCount                  = 0;

			foreach( EnvDTE.ToolBoxItem tbi in curTab.ToolBoxItems )
			{
				foreach ( string itemToRemove in ItemsToRemove )
				{
					if ( tbi.Name == itemToRemove )
					{
						deleteTbis[deleteCount++] = tbi;
						// Stops comparing after the first matching name, so each item is queued at
						// most once.
						break;
					}
				}
			}

			count = deleteCount;
			deleteCount = 0;

			// Each failed delete is logged and skipped; the result is true either way.
			while ( deleteCount < count )
			{
				if ( deleteTbis[deleteCount] != null )
				{
					try
					{						
						Verbose("  Removing " + deleteTbis[deleteCount].Name);
						deleteTbis[deleteCount].Delete();
					}
					catch ( Exception )
					{
						Verbose("  ... could not remove item!");
					}
				}
				deleteCount++;
			}
			return true;
		}

		private static int AddToolBoxTab(EnvDTE.DTE env, string installedDesigner)
		{
			try
			{
				bool foundCF = false;
				bool foundNormal = false;

				EnvDTE.Window window = env.Windows.Item( EnvDTE.Constants.vsWindowKindToolbox );

				EnvDTE.ToolBox toolbox = (EnvDTE.ToolBox) window.Object;

				EnvDTE.ToolBoxTabs tabs = toolbox.ToolBoxTabs;

				// With no copied designer, foundCF starts true, so the CF tab is neither filled
				// nor created.
				if ( installedDesigner == null )
					foundCF = true;

				foreach( EnvDTE.ToolBoxTab curTab in tabs )
				{
					if ( !foundCF && curTab.Name == "UltraLite.NET CF" )
					{
						Verbose("Adding components to UltraLite.NET CF Toolbox tab");
						addItemToCETab(env, curTab, installedDesigner);
						foundCF = true;
					}
					if ( curTab.Name == "UltraLite.NET" )
					{
						Verbose("Adding components to UltraLite.NET Toolbox tab");
						addItemToTab(env, curTab);
						foundNormal = true;
					}
					if ( foundNormal && foundCF )
						break;
				}

				// Missing tabs are created and filled, so afterwards the UltraLite.NET tab exists,
				// and so does the CF tab when a designer was copied.
				if ( !foundNormal )
				{
					Verbose("Adding UltraLite.NET Toolbox tab");
					EnvDTE.ToolBoxTab tab = tabs.Add("UltraLite.NET");
					addItemToTab(env, tab);
				}
				if ( !foundCF ) 
				{
					Verbose("Adding UltraLite.NET CF Toolbox tab");
					EnvDTE.ToolBoxTab tab = tabs.Add("UltraLite.NET CF");
					addItemToCETab(env, tab, installedDesigner);
				}
				return 0;
			}
			catch( Exception ex )
			{
				Verbose("Exception: " + ex.Message);
				throw ex;
			}
		}

		private static void addItemToCETab(EnvDTE.DTE env, EnvDTE.ToolBoxTab tab, string installedDesigner)
		{
			try 
			{
				// The Properties window is shown, the tab activated and its first item (index 1 in
				// the automation collection) selected before the Add call.
				env.ExecuteCommand("View.PropertiesWindow", "");

				tab.Activate();
			
				tab.ToolBoxItems.Item(1).Select();

				string path = installedDesigner;

				Verbose("  Adding components");

				// With an empty name, this adds the .NET components found in the copied designer
				// assembly at path.
				tab.ToolBoxItems.Add("", path, 
					EnvDTE.vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);
			}
			catch( Exception ex )
			{
				throw ex;
			}
		}
		
		private static void addItemToTab(EnvDTE.DTE env, EnvDTE.ToolBoxTab tab)
		{
			try 
			{
				env.ExecuteCommand("View.PropertiesWindow", "");

				tab.Activate();
			
				tab.ToolBoxItems.Item(1).Select();

				Verbose("  Adding ConnectionParms");
				// Adds one component, found through its assembly-qualified type name.
				tab.ToolBoxItems.Add(
					"ULConnectionParms", 
					"iAnywhere.Data.UltraLite.ULConnectionParms, " + fennoMex.AssemblyName, 
					EnvDTE.vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);
			}
			catch( Exception ex )
			{
				throw ex;
			}
		}

		/// <summary>
		/// Checks 7.1 before 7.0, so the newer version wins when both are installed, and records
		/// the version found in vsVersion.
		/// </summary>
		private static string getInstallPath() 
		{
			try {
				RegistryKey rsk;
				rsk = Registry.LocalMachine;
				rsk = rsk.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio");
				string ret = tryInstallPath(rsk, "7.1");
				if (ret != null) 
				{
					vsVersion = "7.1";
					Verbose("--- Located Visual Studio 7.1");
					// The suffix is appended directly, so it climbs two directories only when
					// InstallDir ends with a separator.
					return ret + @"..\..\";
				}

				ret = tryInstallPath(rsk, "7.0");
				if (ret != null) 
				{
					vsVersion = "7";    // We don't want version "7.0" for those special entries for MC373369
					Verbose("--- Located Visual Studio 7.0");
					return ret + @"..\..\";
				}
			} 
			catch (Exception) {}
			// Any registry error ends up here as well, so this method returns null instead of
			// throwing.
			Verbose("ERROR: Could not locate Visual Studio 7.x install path using registry!");
			return null;
		}
	}
}
