/*
 * Parses command-line tokens against a fixed table of CmdLineOption objects and writes the results
 * into those objects, so values are read back through the indexer or the typed getters. Parse
 * groups each option token with the plain tokens that follow it, validates the group, stores its
 * value and calls the FoundOption hook. It then checks mandatory options and exclusive groups. The
 * first problem stops parsing and leaves a localized message in Error. Because state lives on the
 * shared option objects, Parse expects options whose FundInCmdLine flag is still false.
 */
using System;
using System.Data;
using System.Text;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    internal class CommandLineParser
    {
        #region Fields

        /// <summary>
        /// Null after a successful Parse; otherwise the message for the first error met.
        /// </summary>
        string _error;
        /// <summary>
        /// Characters that mark a token as an option. They are fixed for each Parse call and used
        /// by IsSeparator, FindOption and the missing-option message.
        /// </summary>
        char[] _separators;
        private CmdLineOption[] _CmdLineOptions;
        private CmdLineOptExclusiveGroup[] _exclusiveOptGroups;
        enum ParsingError
        {
            DuplicateOpt,
            OptArgMissing,
            OptMissing,
            UnrecognizedOpt
        };

        #endregion

        #region Constructors
        
        public CommandLineParser( CmdLineOption[] CmdLineOptions, CmdLineOptExclusiveGroup[] exclusiveOptGroups )
        {
            _CmdLineOptions = CmdLineOptions;
            _exclusiveOptGroups = exclusiveOptGroups;
        }

        #endregion

        #region Properties
        public string Error
        {
            get
            {
                return _error;
            }
        }

        public CmdLineOption[] CmdLineOptions
        {
            get
            {
                return _CmdLineOptions;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// These casts throw InvalidCastException when the option's Value has another type, so use
        /// the getter that matches the option's CmdLineOptionType.
        /// </summary>
        public bool GetBool( string optName )
        {
            return (bool) this[optName];
        }

        public string GetString( string optName )
        {
            return (string) this[optName];
        }

        public string[] GetStringArray( string optName )
        {
            return (string[]) this[optName];
        }

        /// <summary>
        /// Returns the value of the first option whose long or short name equals optName, ignoring
        /// case. An unknown name throws ArgumentException rather than returning null.
        /// </summary>
        public object this[ string optName ]
        {
            get
            {
                foreach( CmdLineOption opt in _CmdLineOptions )
                {
                    if( 0 == String.Compare( opt.LongName, optName, true ) ||
                        0 == String.Compare( opt.ShortName, optName, true )
                        ) 
                        return opt.Value;
                }
                throw new ArgumentException( "Argument not found.", "optName" );
            }
        }

        public bool Parse( string[] tokens, char[] separators )
        {
            int b, e, i;

            // Clears any message from an earlier call so that the return value reflects only this
            // parse.
            _error = null;

            // A null or empty separators array falls back to '/' and '-'.
            if (separators == null || separators.GetLength(0) == 0)
            {
                this._separators = new char[] {'/','-'};
            }
            else
            {
                this._separators = separators;
            }

            // An empty command line counts as a help request: the first option named help is set
            // and Parse returns true at once, skipping the mandatory and exclusive-group checks.
            // Without such an option, parsing continues over zero tokens.
            if(tokens.Length == 0)
            {
                // This case, we only try to get the help option.
                foreach( CmdLineOption opt in _CmdLineOptions )
                {
                    if( 0 == String.Compare( "help", opt.ShortName, true ) ||
                        0 == String.Compare( "help", opt.LongName, true ) )
                    {
                        opt.Value = true;
                        return true;
                    }
                }
            }

            // Each pass handles one option token at b plus its arguments up to e, and the next
            // pass starts right after e.
            for( b = 0, e = 0; b < tokens.Length; b = e + 1 )
            {
                e = b;
                // A group must begin with a separator followed by at least one character, so a
                // bare "-" or a leading plain word is unrecognized.
                if(!IsSeparator(tokens[b][0]) || tokens[b].Length < 2)
                {
                    SetError( ParsingError.UnrecognizedOpt, tokens[b] );
                    break;
                }

                // Arguments run until the next token that starts with a separator, so an argument
                // such as "-x" ends the group. For {"/log","a","b","/s"}, b=0 gives e=2, then b=3
                // gives e=3.
                for( i = b + 1; i < tokens.Length; i++ )
                {
                    if(IsSeparator(tokens[i][0]))
                    {
                        e = i - 1;
                        break;
                    }
                    e = i;
                }

                // FindOption needs the whole token, separator included.
                CmdLineOption opt = FindOption( tokens[b] );
                
                String optName = GetOptionName( tokens[b] );

                if( opt == null )
                {
                    SetError( ParsingError.UnrecognizedOpt, tokens[b] );
                    break;
                }

                // Records the spelling the user typed so that error messages echo it.
                opt.Token = tokens[b];

                if( opt.FundInCmdLine ) 
                {
                    SetError( ParsingError.DuplicateOpt, opt.Token );
                    break;
                }

                // Non-Bool options need at least one argument (e > b). Bool options ignore any
                // trailing arguments.
                if( ( opt.Type != CmdLineOptionType.Bool ) && ( b == e ) )
                {
                    SetError( ParsingError.OptArgMissing, opt.Token );
                    break;
                }

                switch( opt.Type )
                {
                case CmdLineOptionType.Bool:
                    opt.Value = true;
                    break;
                case CmdLineOptionType.String:
                    // String arguments are joined with single spaces, so "/log a b" stores "a b".
                    StringBuilder sb = new StringBuilder();
                    for(i = b+1; i <= e; i++)
                    {
                        if(i > b+1)
                        {
                            sb.Append(" ");
                        }
                        sb.Append(tokens[i]);
                    }
                    opt.Value = sb.ToString();
                    break;
                case CmdLineOptionType.StringArray:
                    // e-b is the argument count: "/x a b" with b=0 and e=2 gives a two-element
                    // array.
                    String[] strs = new String[e-b];
                    for(i = b+1; i <= e; i++)
                    {
                        strs[i-b-1] = tokens[i];
                    }
                    opt.Value = strs;
                    break;
                }

                // This is set only after the value is stored, so FoundOption sees the final Value.
                opt.FundInCmdLine = true;
                FoundOption( opt );
            }

            if( null == _error )
            {
                //Check to see if there's any mandatory option missed in the command line.
                foreach( CmdLineOption opt in _CmdLineOptions )
                {
                    // The message uses the first separator and the long name, for example
                    // "/install" with the default separators.
                    if( opt.Mandatory && !opt.FundInCmdLine )
                    {
                        SetError( ParsingError.OptMissing,  
                            _separators[0] + opt.LongName );
                        break;
                    }
                }

                //Check to see if there's any exclusive option group the option in which costs error.
                if( null == _error )
                {
                    // For each group, the short names are listed as "'i', 'u', 'ua'" for the
                    // message while the found members are counted. The first group that fails ends
                    // the check.
                    foreach( CmdLineOptExclusiveGroup optGroup in _exclusiveOptGroups )
                    {
                        int cnt = 0;
                        StringBuilder sb = new StringBuilder();
                        for( i = 0; i < optGroup.CmdLineOptions.Length; i++ )
                        {
                            if( i > 0 )
                            {
                                sb.Append(", ");
                            }
                            sb.AppendFormat("'{0}'", optGroup.CmdLineOptions[i].ShortName);

                            if( optGroup.CmdLineOptions[i].FundInCmdLine )
                            {
                                cnt++;
                            }
                        }

                        // A Mandatory group needs at least one member present, and any group
                        // rejects two or more.
                        if( ( optGroup.Mandatory && (cnt < 1) ) )
                        {
                            _error = String.Format(Strings.GetString("ErrExclusiveOptMissing"), sb.ToString());
                            break;
                        }
                        if( 1 < cnt )
                        {
                            _error = String.Format(Strings.GetString("ErrExclusiveOptMultiSpecified"), sb.ToString());
                            break;
                        }
                    }
                }
            }

            // True when no step set an error.
            return _error == null;
        }

        /// <summary>
        /// Hook called once for each accepted option, after its Value and FundInCmdLine are set.
        /// The base version does nothing.
        /// </summary>
        protected virtual void FoundOption(CmdLineOption opt)
        {
        }

        private string GetOptionName(String token)
        {
            return token.Substring(1);
        }

        private bool IsSeparator( char ch )
        {
            foreach( char separator in _separators )
            {
                if( ch == separator ) 
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Tries every separator with both names, ignoring case, so "/I" and "-install" find the
        /// same option. Options are searched in array order and the first match wins.
        /// </summary>
        private CmdLineOption FindOption( String token )
        {
            foreach( CmdLineOption opt in _CmdLineOptions )
            {
                foreach(char separator in _separators)
                {
                    if( 0 == String.Compare( separator + opt.LongName, token, true ) ||
                        0 == String.Compare( separator + opt.ShortName, token, true ) )
                        return opt;
                }
            }
            return null;
        }

        /// <summary>
        /// Each error kind maps to a resource key formatted with the offending token or option. The
        /// text depends on Strings.Language at this moment.
        /// </summary>
        private void SetError(ParsingError error, String option)
        {
            switch (error) {
            case ParsingError.DuplicateOpt:
                _error = String.Format(Strings.GetString("ErrDupOpt"), option);
                break;
            case ParsingError.OptArgMissing:
                _error = String.Format(Strings.GetString("ErrOptArgMissing"), option);
                break;
            case ParsingError.OptMissing:
                _error = String.Format(Strings.GetString("ErrOptMissing"), option);
                break;
            case ParsingError.UnrecognizedOpt:
                _error = String.Format(Strings.GetString("ErrUnrecognizedOpt"), option);
                break;
            }
        }
        
        #endregion
    }
}
