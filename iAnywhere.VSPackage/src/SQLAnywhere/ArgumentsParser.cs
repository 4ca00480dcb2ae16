/*
 * Parses an installer-style command line into flags and strings that the program reads afterwards
 * through read-only properties. Parse resets every field to its default, then walks the tokens in
 * groups. Each group is one option token that starts with '/' or '-', followed by any tokens up to
 * the next option. Each option is matched case-insensitively in its short or long form and
 * recorded in a Hashtable so that a repeat is rejected. On failure Parse returns false and leaves
 * a message in Error. The properties are meaningful only after Parse has been called.
 */
using System.Text;
using System.Security.Cryptography;
using System.Collections;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    //*****************************************************************************
    // class ArgumentsParser
    //
    // Parse command line arguments.
    //
    //*****************************************************************************
    #region class ArgumentsParser
    internal sealed class ArgumentsParser
    {
        //*************************************************************************
        // Constructor(s)
        //
        //*************************************************************************
        #region Constructor(s)
        public ArgumentsParser()
        {
        }
        #endregion

        //*************************************************************************
        // Public Properties
        //
        // Access command line arguments
        //*************************************************************************
		#region Public Members
        //*******************************************
        // Help
        //*******************************************
		public bool Help
		{
			// True when Parse got no arguments or met a help option; options parsed before the
			// help token keep their effect.
			get
			{
				return _help;
			}
		}

        //*******************************************
        // Log file
        //*******************************************
		public string LogFile
		{
			// Null unless a log option was parsed; several value tokens are joined with single
			// spaces.
			get
			{
				return _logFile;
			}
		}

        //*******************************************
        // Root suffix
        //*******************************************
		public string RootSuffix
		{
			// Null unless a root suffix option was parsed; built the same way as LogFile.
			get
			{
				return _rootSuffix;
			}
		}

        //*******************************************
        // Silent
        //*******************************************
		public bool Silient
		{
			// True only when /s or /silent was given.
			get
			{
				return _silent;
			}
		}

        //*******************************************
        // Install
        //*******************************************
		public bool Install
		{
			// Defaults to true; /u or /uninstall clears it, and a later /i sets it again.
			get
			{
				return _install;
			}
		}

        //*******************************************
        // Error
        //*******************************************
		public string Error
		{
			// Null after a successful Parse; holds the message from SetError when Parse returns
			// false.
			get
			{
				return _error;
			}
		}

        //*******************************************
        // CheckRunningVS
        //*******************************************
        public bool CheckRunningInstance
        {
            // Defaults to true; only /ncvs clears it.
            get
            {
                return _checkRunningVS;
            }
        }

        //*******************************************
        // SetupVS
        //*******************************************
        public bool SetupVisualStudio
        {
            // Defaults to true; only /nsvs clears it.
            get
            {
                return _setupVS;
            }
        }

        //*******************************************
        // ULOnly
        //*******************************************
        public bool ULOnly
        {
            // Defaults to false; only /ulonly sets it.
            get
            {
                return _ulOnly;
            }
        }
		#endregion

        //*************************************************************************
        // Public methods
        //
        //*************************************************************************
		#region Public methods
        //*******************************************
        // Parse()
        //
        // Parse the command line argument.
        //
        // args : command line arguments
        //*******************************************
        public bool Parse(string[] args)
        {
            // Initialize member variables
            _help = false;
            // Resetting every field lets one instance parse more than once without keeping values
            // from an earlier call.
            _silent = false;
            _checkRunningVS = true;
            _setupVS = true;
            _rootSuffix = null;
            _logFile = null;
            _install = true;
            _error = null;
            _ulOnly = false;

            // Command line arguments must be at least 1
            // Help will be displayed
            if (args.Length == 0)
            {
                // An empty command line counts as a help request and is reported as success.
                _help = true;
                return true;
            }

            int i;
            int idx = 0;
            int idxEnd = 0;
            // Keys are the short names, so the long and short forms of one option count as
            // duplicates, e.g. "/s -silent".
            Hashtable ht = new Hashtable();

            while (idx < args.Length)
            {
				// An option with no following values spans only itself, so idxEnd starts at idx.
				idxEnd = idx;

                // The 1st character of a command-line
                // argment must be '/' or '-'
                if (!IsOption(args[idx][0]))
                {
                    // Each group must begin with an option, so a leading token such as "foo" fails
                    // here.
                    SetError(ParsingError.UnrecognizedOpt, args[idx]);
                    return false;
                }

                // Find the next option (starts with '/' or '-')
                // and move to move options or values
                for (i=idx+1; i<args.Length; i++)
                {
                    // idxEnd ends on the last value token before the next option; for {"/l", "my",
                    // "log.txt", "/s"} at idx 0 it stops at 2. A value that begins with '/' or '-'
                    // is taken as the next option.
                    if (IsOption(args[i][0]))
                    {
                        idxEnd = i-1;
                        break;
                    }
                    else
                        idxEnd = i;
                }

                // Handle '/?', '/help' and '-help' command-line arguments
                if (IsOption("?", args[idx]) || IsOption("help", args[idx]))
                {
                    // Returns at once, so later tokens are never checked.
                    _help = true;
                    return true;
                }

                // Handle '/i', '/install' and '-install' command-line arguments
                if (IsOption("i", args[idx]) || IsOption("install", args[idx]))
                {
                    if (ht.ContainsKey("i"))
                    {
                        SetError(ParsingError.DuplicateOpt, args[idx]);
                        return false;
                    }
                    // /i and /u use separate keys, so both may appear and the later one decides
                    // _install.
                    _install = true;
                    ht["i"] = true;
                }

                // Handle '/u', '/uninstall' and '-uninstall' command-line arguments
                else if (IsOption("u", args[idx]) || IsOption("uninstall", args[idx]))
                {
                    if (ht.ContainsKey("u"))
                    {
                        SetError(ParsingError.DuplicateOpt, args[idx]);
                        return false;
                    }
                    _install = false;
                    ht["u"] = true;
                }

                // Handle '/s' and '/silent' command-line arguments
                else if (IsOption("s", args[idx]) || IsOption("silent", args[idx]))
                {
                    if (ht.ContainsKey("s"))
                    {
                        SetError(ParsingError.DuplicateOpt, args[idx]);
                        return false;
                    }
                    _silent = true;
                    ht["s"] = true;
                }

                // Handle '/ncvs' command-line argument
                else if (IsOption("ncvs", args[idx]))
                {
                    if (ht.ContainsKey("ncvs"))
                    {
                        SetError(ParsingError.DuplicateOpt, args[idx]);
                        return false;
                    }
                    _checkRunningVS = false;
                    ht["ncvs"] = true;
                }

                // Handle '/nsvs' command-line argument
                else if (IsOption("nsvs", args[idx]))
                {
                    if (ht.ContainsKey("nsvs"))
                    {
                        SetError(ParsingError.DuplicateOpt, args[idx]);
                        return false;
                    }
                    _setupVS = false;
                    ht["nsvs"] = true;
                }

                // Handle '/l', '/log' and '-log' command-line arguments
                else if (IsOption("l", args[idx]) || IsOption("log", args[idx]))
                {
                    if (ht.ContainsKey("l"))
                    {
                        SetError(ParsingError.DuplicateOpt, args[idx]);
                        return false;
                    }
                    // idxEnd equal to idx means no value tokens followed the option.
                    if (idxEnd == idx)
                    {
                        SetError(ParsingError.EmptyLogFile, null);
                        return false;
                    }

                    StringBuilder sb = new StringBuilder();

                    // Values are joined with one space between them; "my" and "log.txt" give "my
                    // log.txt".
                    for (int j=idx+1; j<=idxEnd; j++)
                    {
                        if (j > (idx+1))
                            sb.Append(" ");
                        sb.Append(args[j]);
                    }
                    _logFile = sb.ToString();
                    ht["l"] = _logFile;
                }

                // Handle '/r'. '/rootsuffix' and '-rootsuffix' command-line arguments
                else if (IsOption("r", args[idx]) || IsOption("rootsuffix", args[idx]))
                {
                    if (ht.ContainsKey("r"))
                    {
                        SetError(ParsingError.DuplicateOpt, args[idx]);
                        return false;
                    }
                    if (idxEnd == idx)
                    {
                        SetError(ParsingError.EmptyRootSuffix, null);
                        return false;
                    }

                    StringBuilder sb = new StringBuilder();

                    for (int j=idx+1; j<=idxEnd; j++)
                    {
                        if (j > (idx+1))
                            sb.Append(" ");
                        sb.Append(args[j]);
                    }
                    _rootSuffix = sb.ToString();
                    ht["r"] = _rootSuffix;
                }
                else if (IsOption("ulonly", args[idx]))
                {
                    if (ht.ContainsKey("ulonly"))
                    {
                        SetError(ParsingError.DuplicateOpt, args[idx]);
                        return false;
                    }
                    _ulOnly = true;
                    ht["ulonly"] = true;
                }
                else
                {
                    SetError(ParsingError.UnrecognizedOpt, args[idx]);
                    return false;
                }

				// Moves past the whole group. Value tokens after a flag option such as /s are
				// passed over with it.
				idx = idxEnd + 1;
            }

            // Every group was recognised without an error.
            return true;
        }
		#endregion

        //*************************************************************************
        // Private
        //
        //*************************************************************************
		#region Private Members
        //=================================================
        // Check if the specified character is '/' or '-'
        //=================================================
        private bool IsOption(char ch)
        {
            // Only the first character is tested, so "-x" and "/anything" both start a group.
            return ch=='/' || ch=='-';
        }

        //=================================================
        // Check if the specified option equals to the 
        // 2nd parameter arg
        //=================================================
        private bool IsOption(string option, string arg)
        {
            // Matches only the whole token, ignoring case: "-HELP" matches "help", but "/hel" does
            // not.
            if (string.Compare("/"+option, arg, true)==0 ||
                string.Compare("-"+option, arg, true)==0)
                return true;
            else
                return false;
        }

        // Parsing error type
        private enum ParsingError
        {
            /// <summary>
            /// SetError turns each value into the text stored in Error.
            /// </summary>
            UnrecognizedOpt = 0,
            DuplicateOpt = 1,
            EmptyLogFile = 2,
            EmptyRootSuffix = 3,
        }

        //=================================================
        // Set error information based on the specified
        // parsing error
        //=================================================
        private void SetError(ParsingError err, string option)
        {
            // Only the first two messages quote the offending token; for the empty-value errors
            // the option argument is ignored.
            if (err == ParsingError.UnrecognizedOpt)
                _error = string.Format("Unrecognized command-line option: '{0}'", option);
            else if (err == ParsingError.DuplicateOpt)
                _error = string.Format("Duplicate command-line option: '{0}'", option);
            else if (err == ParsingError.EmptyLogFile)
                _error = "Log file is not specified";
            else if (err == ParsingError.EmptyRootSuffix)
                _error = "Root suffix is not specified";
        }
		#endregion

        //*************************************************************************
        // Private member variables
        //
        //*************************************************************************
		// Help
		private bool _help;
        
		// Silent flag
		private bool _silent;
		
		// Install flag
		private bool _install;

        // Check running VS
        private bool _checkRunningVS;

        // UL only flag
        private bool _ulOnly;

        // Setup VS
        private bool _setupVS;
		
		// Root suffix
		private string _rootSuffix;
		
		// Log file
		private string _logFile;
		
        // Error message
		private string _error;
    }
    #endregion
}
