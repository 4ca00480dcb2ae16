/*
 * Prints the banner and the option table for the setup tool to the console. DisplayCopyright
 * writes the banner between blank lines. DisplayHelpInfo writes an aligned table from s_opts,
 * followed by the accepted prefixes and an example command; callers print the banner first. Text
 * taken from the assembly uses the running executable's name and version, read once when the
 * static fields initialize.
 */
using System.Windows.Forms;
using System.Reflection;
using System;

namespace iAnywhere.VSPackage.AsaClient
{
    internal sealed class HelpInfo
    {
        private static string     s_optionKey    = "'/' or '-'";
        /// <summary>
        /// Built from the executing assembly's simple name, so the text follows whatever name the
        /// executable has.
        /// </summary>
        private static string     s_usage        = Assembly.GetExecutingAssembly().GetName().Name + " [options] ";
        private static string     s_example      = Assembly.GetExecutingAssembly().GetName().Name + " /i";
        
        private static string[]   s_copyright    = new string[] 
                                                   { 
                                                        "iAnywhere Solutions (R) SQL Anywhere Package for Visual Studio .NET Setup Utility Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString(), 
                                                        "Copyright (C) iAnywhere Solutions 2008. All rights reserved"
                                                   };

        /// <summary>
        /// Rows print in this order; the Option texts also set the width used for padding the
        /// table.
        /// </summary>
        private static CmdLineOpt[]   s_opts         = new CmdLineOpt[]
                                                        {
                                                            new CmdLineOpt("/help",                     "Display this usage message (Short form: /?)"),
                                                            new CmdLineOpt("/install",                  "Install (Short form: /i)"),
                                                            new CmdLineOpt("/log <file>",               "Log file name (Short form: /l)"),
                                                            new CmdLineOpt("/rootsuffix <rs>",          "Root suffix (Short form: /r)"),
                                                            new CmdLineOpt("/silent",                   "Supress display of all output (Short form: /s)"),
                                                            new CmdLineOpt("/uninstall",                "Uninstall (Short form: /u)")
                                                        };

        public static void DisplayCopyright()
        {
            Console.WriteLine("");

            foreach (string s in s_copyright)
            {
                Console.WriteLine(s);
            }

            Console.WriteLine("");
        }

        /// <summary>
        /// Pads every option to the length of the longest option text plus two spaces. "/rootsuffix
        /// &lt;rs&gt;" is 16 characters, so "/help" gets 16 - 5 + 2 = 13 spaces, and every
        /// description starts 20 columns in, after the two leading spaces.
        /// </summary>
        public static void DisplayHelpInfo()
        {
            int     maxLen = 0;

            Console.WriteLine("Options:");
            Console.WriteLine("");

            // This first pass finds the width and must finish before any row is printed.
            foreach (CmdLineOpt opt in s_opts)
            {
                if (opt.Option.Length > maxLen)
                {
                    maxLen = opt.Option.Length;
                }
            }

            foreach (CmdLineOpt opt in s_opts)
            {
                Console.WriteLine("  " + opt.Option + new string(' ', maxLen - opt.Option.Length + 2) + opt.Desc);
            }

            Console.WriteLine("");
            Console.WriteLine("Option key: " + s_optionKey);
            Console.WriteLine("");
            Console.WriteLine("Example: " + s_example);
        }
    }
}
