/*
 * Turns the setup tool's command-line arguments into flags and values, which callers read through
 * properties after Parse. Parse walks the arguments as groups, each an option starting with '/' or
 * '-' followed by zero or more non-option words. It stops at the first help request, unknown
 * option, repeated option or missing value. On failure SetError stores a message in _error, which
 * callers can test instead of Parse's return value. Option matching ignores case and accepts both
 * the short and long spellings.
 */
using System;
using System.Collections;

namespace iAnywhere.VSPackage.AsaClient
{
    internal sealed class ArgumentsParser
    {
        /// <summary>
        /// Kinds of failure that SetError turns into a message; only UnrecognizedOpt and
        /// DuplicateOpt quote the offending argument.
        /// </summary>
        private enum ParsingError
        {
            UnrecognizedOpt          = 0,
            DuplicateOpt             = 1,
            EmptyLogFile             = 2,
            EmptyRootSuffix          = 3
        }

        private bool    _help;
        private bool    _silent; 
        private bool    _install;
        private bool    _checkRunningVS;
        private bool    _setupVS;
        private string  _rootSuffix;
        private string  _logFile;
        /// <summary>
        /// Null after a successful Parse; SetError runs before every false return, so a non-null
        /// value means parsing failed.
        /// </summary>
        private string  _error;

        public ArgumentsParser()
        {
        }

        /// <summary>
        /// Resets every field first, so a second call on the same instance does not inherit earlier
        /// results. By default the tool installs, checks for running instances and runs the setup
        /// step unless an option turns these off.
        /// </summary>
        public bool Parse(string[] args)
        {
            _help               = false;
            _silent             = false;
            _checkRunningVS     = true;
            _setupVS            = true;
            _rootSuffix         = null;
            _logFile            = null;
            _install            = true;
            _error              = null;

            int         i;
            int         j = 0;
            int         k = 0;
            Hashtable   ht = new Hashtable();

            // No arguments at all, or a lone /? or -?, counts as a help request; the other fields
            // keep their defaults.
            if (args.Length == 0 || (args.Length == 1 && IsOption("?", args[0])))
            {
                _help = true;

                return true; // terminate without error, find more information below
            }

            // j is the index of the current option and k is the index of the last word that
            // belongs to it; each pass handles one option group and then moves j to k + 1.
            while (j < args.Length)
            {
                k = j;

                // Later passes skip the words attached to each option, so only a leading bare word
                // can reach this check and be rejected.
                if (! IsOption(args[j][0]))
                {
                    SetError(ParsingError.UnrecognizedOpt, args[j]);

                    return false;
                }
                else
                {
                    // Extends k over the run of non-option words after args[j]. For { "/l", "my",
                    // "log.txt", "/s" } with j = 0, k becomes 1, then 2, and the loop stops at
                    // "/s", leaving k = 2; with no following words k stays equal to j.
                    for(i=j+1; i < args.Length; i++)
                    {
                        if (IsOption(args[i][0]))
                        {
                            k = i - 1;
                            break;
                        }
                        else
                        {
                            k = i; 
                        }
                    }

                    // A help option anywhere ends parsing at once with success, even after other
                    // options have been handled.
                    if (IsOption("?", args[j]) || IsOption("help", args[j]))
                    {
                        _help = true;

                        return true; // terminate without error, find more information below
                    }
                    else if (IsOption("i", args[j]) || IsOption("install", args[j]))
                    {
                        // Short and long spellings share one key in ht, so "/i /install" is
                        // reported as a duplicate at "/install".
                        if (ht.ContainsKey("i"))
                        {
                            SetError(ParsingError.DuplicateOpt, args[j]); 
                            
                            return false;
                        }

                        // /i and /u are tracked under different keys, so both may appear;
                        // whichever comes later decides _install.
                        _install = true;

                        ht["i"] = true;
                    }
                    else if (IsOption("u", args[j]) || IsOption("uninstall", args[j]))
                    {
                        if (ht.ContainsKey("u"))
                        {
                            SetError(ParsingError.DuplicateOpt, args[j]); 
                            
                            return false;
                        }

                        _install = false;

                        ht["u"] = true;
                    }
                    else if (IsOption("s", args[j]) || IsOption("silent", args[j]))
                    {
                        if (ht.ContainsKey("s"))
                        {
                            SetError(ParsingError.DuplicateOpt, args[j]); 
                            
                            return false;
                        }

                        _silent = true;

                        ht["s"] = true;
                    }
                    else if (IsOption("ncvs", args[j]))
                    {
                        if (ht.ContainsKey("ncvs"))
                        {
                            SetError(ParsingError.DuplicateOpt, args[j]); 
                            
                            return false;
                        }

                        _checkRunningVS = false;

                        ht["ncvs"] = true;
                    }
                    else if (IsOption("nsvs", args[j]))
                    {
                        if (ht.ContainsKey("nsvs"))
                        {
                            SetError(ParsingError.DuplicateOpt, args[j]); 
                            
                            return false;
                        }

                        _setupVS = false;

                        ht["nsvs"] = true;
                    }
                    else if (IsOption("l", args[j]) || IsOption("log", args[j]))
                    {
                        if (ht.ContainsKey("l"))
                        {
                            SetError(ParsingError.DuplicateOpt, args[j]); 
                            
                            return false;
                        }

                        // k == j means no word followed the option, as in "/l /s" or a trailing
                        // "/l".
                        if (k == j)
                        {
                            SetError(ParsingError.EmptyLogFile, null);

                            return false;
                        }

                        // Rejoins the value's words with single spaces, so a path split by the
                        // shell is rebuilt: "my" and "log.txt" give "my log.txt".
                        System.Text.StringBuilder   sb = new System.Text.StringBuilder();

                        for(i=j+1; i <= k; i++)
                        {
                            if (i > j+1)
                            {
                                sb.Append(" ");
                            }

                            sb.Append(args[i]);
                        }

                        _logFile = sb.ToString(); 

                        ht["l"] = _logFile;
                    }
                    else if (IsOption("r", args[j]) || IsOption("rootsuffix", args[j]))
                    {
                        if (ht.ContainsKey("r"))
                        {
                            SetError(ParsingError.DuplicateOpt, args[j]); 
                            
                            return false;
                        }

                        // Same value handling as the log option: at least one word is required,
                        // and the words are joined with spaces.
                        if (k == j)
                        {
                            SetError(ParsingError.EmptyRootSuffix, null);

                            return false;
                        }

                        System.Text.StringBuilder   sb = new System.Text.StringBuilder();

                        for(i=j+1; i <= k; i++)
                        {
                            if (i > j+1)
                            {
                                sb.Append(" ");
                            }

                            sb.Append(args[i]);
                        }

                        _rootSuffix = sb.ToString(); 

                        ht["r"] = _rootSuffix;
                    }
                    else
                    {
                        SetError(ParsingError.UnrecognizedOpt, args[j]);

                        return false;
                    }

                    // Moves past the option and every word attached to it, whichever option it
                    // was.
                    j = k + 1;
                }
            }

            return true;
        }

        /// <summary>
        /// A character marks an option when it is '/' or '-'; callers pass the first character of
        /// an argument.
        /// </summary>
        private bool IsOption(char ch)
        {
            return ch == '/' || ch == '-';
        }

        /// <summary>
        /// Case-insensitive match of arg against the option name with either prefix, so "-LOG",
        /// "/log" and "/Log" all match "log", while "/logfile" does not.
        /// </summary>
        private bool IsOption(string option, string arg)
        {
            bool    retValue = false;

            if (String.Compare("/" + option, arg, true) == 0 ||
                String.Compare("-" + option, arg, true) == 0)
            {
                retValue = true;
            }

            return retValue;
        }

        public bool Help
        {
            get { return _help; }
        }

        public string LogFile
        {
            get { return _logFile; }
        }

        public string RootSuffix
        {
            get { return _rootSuffix; }
        }

        public bool Silient
        {
            get { return _silent; }
        }

        public bool Install
        {
            get { return _install; }
        }

        public string Error
        {
            get { return _error; }
        }

        public bool CheckRunningInstance
        {
            get { return _checkRunningVS; }
        }

        public bool SetupVisualStudio
        {
            get { return _setupVS; }
        }

        /// <summary>
        /// Maps an error kind to the text shown to the user; option is used only by the kinds that
        /// name the argument, so callers pass null for the others.
        /// </summary>
        private void SetError(ParsingError err, string option)
        {
            if (err == ParsingError.UnrecognizedOpt)
            {
                _error = String.Format("Unrecognized command-line option: '{0}'", option); 
            }
            else if (err == ParsingError.DuplicateOpt)
            {
                _error = String.Format("Duplicate command-line option: '{0}'", option);
            }
            else if (err == ParsingError.EmptyLogFile)
            {
                _error = "Log file is not specified";
            }
            else if (err == ParsingError.EmptyRootSuffix)
            {
                _error = "Root suffix is not specified";
            }
        }
    }
}
