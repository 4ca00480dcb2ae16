/*
 * Prints the utility's banner and usage text to the console. The static constructor builds the
 * banner lines and the usage example from the executing assembly's name and version.
 * DisplayHelpInfo reads the option table from a parser and looks up each option's text through
 * Strings, so the output follows the current Strings.Language.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    internal sealed class HelpInfo
    {
        private static AssemblyName s_assemblyName;
        private static string s_optionKey;
        private static string s_example;
        private static string[] s_copyright;

        public static void DisplayCopyright()
        {
            Console.WriteLine("");
            foreach(string copyright in s_copyright)
            {
                Console.WriteLine(copyright);
            }
            Console.WriteLine("");
        }

        /// <summary>
        /// Makes two passes. The first finds the longest UsageDemo among options not marked
        /// InternalUse, and the second pads each demo to that width plus two spaces before its
        /// description. With "/sal &lt;sa location&gt;" (18 characters) as the widest, "/help" gets
        /// 18-5+2 = 15 spaces.
        /// </summary>
        public static void DisplayHelpInfo( CommandLineParser parser )
        {
            int spaceLength = 0;
            StringBuilder spaceBuf = new StringBuilder();
            Console.WriteLine(Strings.GetString("MiscOpts"));
            Console.WriteLine("");
            foreach( CmdLineOption opt in parser.CmdLineOptions )
            {
                // Internal options are hidden from the listing and do not widen the column.
                if(!opt.InternalUse && opt.UsageDemo.Length > spaceLength){
                    spaceLength = opt.UsageDemo.Length;
                }
            }
            foreach( CmdLineOption opt in parser.CmdLineOptions )
            {
                if(!opt.InternalUse){
                    spaceBuf.Length = 0;
                    spaceBuf.Append( "  " );
                    spaceBuf.Append( opt.UsageDemo );
                    // Relies on spaceLength being at least this demo's length, which the first
                    // pass guarantees for every listed option.
                    spaceBuf.Append( new string( ' ', spaceLength - opt.UsageDemo.Length + 2 ) );
                    spaceBuf.Append(Strings.GetString(opt.UsageInfo));
                    Console.WriteLine(spaceBuf.ToString());
                }
            }
            Console.WriteLine( "" );
            Console.WriteLine(Strings.GetString("MiscOptKey") + " " + s_optionKey);
            Console.WriteLine( "" );
            Console.WriteLine(Strings.GetString("MiscExample") + " " + s_example);
        }

        static HelpInfo()
        {
            s_assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            s_optionKey = "'/' or '-'";
            // Produces "<name> /i, <name> /u", where <name> is the executing assembly's name.
            s_example = String.Format( 
                            "{0} {1}, {2} {3}", 
                            s_assemblyName.Name, 
                            "/i", 
                            s_assemblyName.Name,
                            "/u"
                            );
            s_copyright = new string[] {
                    "iAnywhere Solutions (R) SQL Anywhere Package for Visual Studio .NET Setup Utility Version " + s_assemblyName.Version.ToString(),
                    "Copyright (C) iAnywhere Solutions 2008. All rights reserved"
                    };
        }
    }
}
