/*
 * Configures CommandLineParser for the setup utility. A static table of twelve options and one
 * exclusive group are built once and handed to every instance, and typed properties read the
 * parsed values back by name. When the language option is accepted, FoundOption switches
 * Strings.Language right away, so any later error message from the same Parse uses that language.
 */
using System;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    internal sealed class SetupCommandLineParser: CommandLineParser
    {
        /// <summary>
        /// Shared by all instances, so parsed values and FundInCmdLine flags stay on these objects
        /// between parses.
        /// </summary>
        private static CmdLineOption[] s_CmdLineOptions;
        private static CmdLineOptExclusiveGroup[] s_exclusiveOptGroups;

        public SetupCommandLineParser() : base( s_CmdLineOptions, s_exclusiveOptGroups ) { }

        /// <summary>
        /// Reads Language through the indexer, which by now holds the argument text just parsed.
        /// </summary>
        protected override void FoundOption(CmdLineOption opt)
        {
            if( 0 == String.Compare( opt.LongName, "language", true ) ||
                0 == String.Compare( opt.ShortName, "language", true ) ) 
            {
                Strings.Language = Language;
            }
        }

        /// <summary>
        /// Each property looks up its option by long name and casts the value. An absent Bool
        /// option reads false and an absent String option reads "", the defaults in the table
        /// below.
        /// </summary>
        public bool Help
        {
            get { return (bool)this["help"]; }
        }
        
        public bool Install
        {
            get { return (bool)this["install"]; }
        }

        public string Language
        {
            get { return (string)this["language"]; }
        }

        public string LogFile
        {
            get { return (string)this["log"]; }
        }

        public bool NotCheckVSRunningInstance
        {
            get { return (bool)this["ncvs"]; }
        }

        public string RootSuffix
        {
            get { return (string)this["rootsuffix"]; }
        }

        public bool Silient
        {
            get { return (bool)this["silent"]; }
        }
        
        public bool NotSetupVisualStudio
        {
            get { return (bool)this["nsvs"]; }
        }
        
        public bool ULOnly
        {
            get { return (bool)this["ulonly"]; }
        }
        
        public bool Uninstall
        {
            get { return (bool)this["uninstall"]; }
        }

        public bool UninstallAll
        {
            get { return (bool)this["uninstallall"]; }
        }

        public string SALocation
        {
            get { return (string)this["salocation"]; }
        }

        static SetupCommandLineParser()
        {
            // Arguments are long name, short name, type, mandatory, default value, internal use,
            // usage demo and usage resource key. The four internal options (ncvs, rootsuffix,
            // nsvs, ulonly) are left out of the help listing.
            s_CmdLineOptions = new CmdLineOption[]
            {
                new CmdLineOption("help", "?", CmdLineOptionType.Bool, false, false, false, "/help", "OptUsageHelp"),

                new CmdLineOption("install", "i", CmdLineOptionType.Bool, false, false, false, "/install", "OptUsageInstall"),

                new CmdLineOption("language", "lang", CmdLineOptionType.String, false, "", false, "/language <lang>", "OptUsageLang"),

                new CmdLineOption("log", "log", CmdLineOptionType.String, false, "", false, "/log <file>", "OptUsageLog"),

                new CmdLineOption("ncvs", "ncvs", CmdLineOptionType.Bool, false, false, true, "", ""),

                new CmdLineOption("rootsuffix", "r", CmdLineOptionType.String, false, "", true, "", ""),

                new CmdLineOption("silent", "s", CmdLineOptionType.Bool, false, false, false, "/silent", "OptUsageSilent"),
                
                new CmdLineOption("nsvs", "nsvs", CmdLineOptionType.Bool, false, false, true, "", ""),
                
                new CmdLineOption("ulonly", "ulonly", CmdLineOptionType.Bool, false, false, true, "", ""),

                new CmdLineOption("uninstall", "u", CmdLineOptionType.Bool, false, false, false, "/uninstall", "OptUsageUninstall"),

                new CmdLineOption("uninstallall", "ua", CmdLineOptionType.Bool, false, false, false, "/uninstallall", "OptUsageUninstallAll"),

                new CmdLineOption("salocation", "sal", CmdLineOptionType.String, false, "", false, "/sal <sa location>", "OptUsageSaLocation")
			};

            // Exactly one of install, uninstall and uninstallall must appear, matched here by
            // short name. Because the group is mandatory, any non-empty command line without one
            // of them fails Parse.
            s_exclusiveOptGroups = new CmdLineOptExclusiveGroup[] 
            {
                new CmdLineOptExclusiveGroup(s_CmdLineOptions, true, new string[] {"i","u","ua"})
            };
        }
    }
}
